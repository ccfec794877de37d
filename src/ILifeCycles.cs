public interface ILifeCycles
{
	void Init();
	void StartObject();
	void UpdateObject(float deltaTime);
	void Deinit();
}
