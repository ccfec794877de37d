// Stand-in for the Unity engine (UnityEngine.SceneManagement): the game only imports the namespace; there is one scene, built by the start. Not Unity's code.
namespace UnityEngine.SceneManagement
{
}
