// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with overridable engine messages.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The engine finds these messages by name; being virtual, a subclass's override is the one
    /// that runs, and it calls the base itself.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
