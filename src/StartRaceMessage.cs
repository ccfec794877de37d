public class StartRaceMessage : NetworkMessageBase
{
}
