/*
 * Exit destroys the persistent network system object if one exists, then loads the Bootstrap
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : Singleton<GameManager>
{
    public void Exit()
    {
        if (SingletonPersistent<NetSystem>.Instance != null)
            Destroy(SingletonPersistent<NetSystem>.Instance.gameObject);
        
        SceneManager.LoadScene(nameof(SceneName.Bootstrap));
    }
}
