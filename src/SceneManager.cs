/// <summary>
/// Loads the game's scenes (the game's own class; the engine's is named in full below).
/// </summary>
public class SceneManager : Util.Singleton<SceneManager>
{
    public SceneManager()
    { }

    public void LoadSceneAsync(string sceneName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
    }
}
