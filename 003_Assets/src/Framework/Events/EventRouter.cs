using UnityEngine;

namespace Events
{
    // Forwards an object's Unity messages as events, so other objects can listen to them.
    public class EventRouter : MonoBehaviour
    {
        public delegate void ColliderEventHandler(object sender, Collider collider);

        public event SenderEventHandler MouseUpAsButton;
        public event ColliderEventHandler TriggerStayed;

        private void OnMouseUpAsButton()
        {
            if (MouseUpAsButton != null)
            {
                MouseUpAsButton(this);
            }
        }

        private void OnTriggerStay(Collider collider)
        {
            if (TriggerStayed != null)
            {
                TriggerStayed(this, collider);
            }
        }
    }
}
