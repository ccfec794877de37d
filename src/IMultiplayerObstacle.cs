public interface IMultiplayerObstacle
{
	void UpdateMultiplayerObject(float levelTime);
}
