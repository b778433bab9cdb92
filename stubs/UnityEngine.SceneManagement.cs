// Stand-in for the Unity engine's scene handle: valid for objects made in the running scene.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal bool Loaded;

    public bool IsValid() => Loaded;
}
