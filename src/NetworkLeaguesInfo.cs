/// <summary>
/// Holds an array of league entries and a score delta.
/// </summary>
public class NetworkLeaguesInfo
{
    public NetworkLeagueInfo[] leagues;
    public int scoreDelta;
}
