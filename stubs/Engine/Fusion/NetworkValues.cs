// Stand-ins for Photon Fusion's small network values: NetworkBool, NetworkString with its size,
// NetworkButtons, Tick and TickTimer.
using System;

namespace Fusion
{
    [Serializable]
    public struct NetworkBool
    {
        private bool _value;

        public static implicit operator bool(NetworkBool value) => value._value;
        public static implicit operator NetworkBool(bool value) => new NetworkBool { _value = value };
        public override string ToString() => _value.ToString();
    }

    /// <summary>
    /// The fixed capacity of a NetworkString, in characters.
    /// </summary>
    public interface IFixedStorage
    {
        static abstract int Capacity { get; }
    }

    public struct _32 : IFixedStorage
    {
        public static int Capacity => 32;
    }

    /// <summary>
    /// A string of at most the size's capacity; a longer one is cut.
    /// </summary>
    public struct NetworkString<TSize> where TSize : unmanaged, IFixedStorage
    {
        private string _value;

        public static implicit operator NetworkString<TSize>(string value) => new NetworkString<TSize>
        {
            _value = value != null && value.Length > TSize.Capacity ? value.Substring(0, TSize.Capacity) : value
        };

        public override string ToString() => _value ?? string.Empty;
    }

    /// <summary>
    /// Up to 32 buttons, one bit each, named by an enum's values.
    /// </summary>
    public struct NetworkButtons
    {
        private uint _bits;

        public bool IsSet<T>(T button) where T : struct, Enum => (_bits & (1u << Convert.ToInt32(button))) != 0;

        public void Set<T>(T button, bool state) where T : struct, Enum
        {
            uint bit = 1u << Convert.ToInt32(button);
            _bits = state ? _bits | bit : _bits & ~bit;
        }
    }

    /// <summary>
    /// A simulation tick number; it converts to and compares as an int.
    /// </summary>
    public struct Tick
    {
        internal int Raw;

        public static implicit operator int(Tick tick) => tick.Raw;
        public override string ToString() => Raw.ToString();
    }

    /// <summary>
    /// Counts down to a target tick; the default timer is not running.
    /// </summary>
    public struct TickTimer
    {
        private int _target;
        private bool _running;

        public static TickTimer CreateFromSeconds(NetworkRunner runner, float delayInSeconds) => new TickTimer
        {
            _target = runner.Tick + (int)MathF.Ceiling(delayInSeconds / runner.DeltaTime),
            _running = true
        };

        /// <summary>
        /// Seconds left, never below zero; null when the timer is not running.
        /// </summary>
        public float? RemainingTime(NetworkRunner runner) => _running ? MathF.Max(0f, (_target - runner.Tick) * runner.DeltaTime) : null;
    }
}
