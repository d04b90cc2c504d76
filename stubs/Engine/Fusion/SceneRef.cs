// Stand-in for Photon Fusion's SceneRef and scene manager: the runner loads its scene by build index
// through the scene manager it was given.
using UnityEngine.SceneManagement;

namespace Fusion
{
    public struct SceneRef
    {
        internal int Index;

        public static SceneRef FromIndex(int index) => new SceneRef { Index = index };
    }

    public interface INetworkSceneManager
    {
        void LoadScene(SceneRef scene);
    }

    public class NetworkSceneManagerDefault : Behaviour, INetworkSceneManager
    {
        public void LoadScene(SceneRef scene)
        {
            SceneManager.LoadScene(scene.Index);
        }
    }
}
