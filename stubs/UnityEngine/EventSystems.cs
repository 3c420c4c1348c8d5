// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces that Engine.Tap and
// Engine.Release call, and a minimal EventTrigger for pointer-up wiring.
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class EventTrigger : MonoBehaviour, IPointerUpHandler
    {
        public UnityEvent pointerUp = new UnityEvent();

        public void OnPointerUp(PointerEventData eventData)
        {
            pointerUp.Invoke();
        }
    }
}
