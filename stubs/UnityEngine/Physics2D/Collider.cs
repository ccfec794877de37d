// Stand-in for the Unity engine (UnityEngine): the 3D Collider, only as a component that can be switched on and off
// (the loading screen's and WiFi screen's touch blockers). Not Unity's code; written from the game's calls.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider { }
}
