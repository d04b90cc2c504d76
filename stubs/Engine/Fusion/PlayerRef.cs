// Stand-in for Photon Fusion's PlayerRef: a player's id in a session; None (id 0) is no player.
using System;

namespace Fusion
{
    [Serializable]
    public struct PlayerRef : IEquatable<PlayerRef>
    {
        public int PlayerId;

        public PlayerRef(int playerId)
        {
            PlayerId = playerId;
        }

        public static PlayerRef None => default;

        internal bool IsRealPlayer => PlayerId > 0;

        public static bool operator ==(PlayerRef a, PlayerRef b) => a.PlayerId == b.PlayerId;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a.PlayerId != b.PlayerId;

        public bool Equals(PlayerRef other) => PlayerId == other.PlayerId;
        public override bool Equals(object obj) => obj is PlayerRef other && Equals(other);
        public override int GetHashCode() => PlayerId;
        public override string ToString() => IsRealPlayer ? $"[Player:{PlayerId}]" : "[Player:None]";
    }
}
