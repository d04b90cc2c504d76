// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;
        internal bool EnableSent;
        internal bool Started;

        /// <summary>
        /// Switching it on an active, awake object sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        internal bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }
}
