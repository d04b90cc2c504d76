// Stand-in for Photon Fusion's NetworkPrefabRef: names a network prefab for Spawn. Here it holds the
// prefab itself, which the host part registers when it builds the prefab.
using UnityEngine;

namespace Fusion
{
    public struct NetworkPrefabRef
    {
        internal GameObject Prefab;

        public NetworkPrefabRef(GameObject prefab)
        {
            Prefab = prefab;
        }
    }
}
