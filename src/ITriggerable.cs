public interface ITriggerable
{
	void TriggerEnter();
	void TriggerExit();
}
