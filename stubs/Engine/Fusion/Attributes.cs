// Stand-ins for Photon Fusion's attributes. Nothing weaves them here: a [Networked] property is a
// plain property and an [Rpc] method runs its body at once where it is called.
using System;
using System.Linq;

namespace Fusion
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CapacityAttribute : Attribute
    {
        public CapacityAttribute(int length) { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class UnitySerializeFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(RpcSources sources = RpcSources.All, RpcTargets targets = RpcTargets.All) { }
    }

    [Flags]
    public enum RpcSources
    {
        StateAuthority = 1,
        InputAuthority = 2,
        Proxies = 4,
        All = StateAuthority | InputAuthority | Proxies
    }

    [Flags]
    public enum RpcTargets
    {
        StateAuthority = 1,
        InputAuthority = 2,
        Proxies = 4,
        All = StateAuthority | InputAuthority | Proxies
    }

    /// <summary>
    /// Who sent an RPC. An RPC runs where it is called here, so its source is the local player of
    /// this process's running runner.
    /// </summary>
    public struct RpcInfo
    {
        public PlayerRef Source => UnityEngine.Object.FindObjectsByType<NetworkRunner>(UnityEngine.FindObjectsSortMode.None)
            .FirstOrDefault(runner => runner.IsRunning)?.LocalPlayer ?? PlayerRef.None;
    }
}
