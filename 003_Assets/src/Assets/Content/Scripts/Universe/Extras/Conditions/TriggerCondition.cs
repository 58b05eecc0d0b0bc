/*
 * True while the target object stays inside the trigger object's trigger zone. Init subscribes to
 * the TriggerStayed event of the trigger's EventRouter, and the handler sets collided when the
 * collider belongs to the target. FixedUpdate clears the flag every physics step, so it holds only
 * while stay events keep arriving. Play reports the flag only between Enable and Disable.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// When evaluated, check if the target object stays in the trigger object's trigger zone.
    /// </summary>
    [Descriptor(Name = "Trigger Zone")]
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class TriggerCondition : LogicCondition
    {
        [Inspect]
        public GameObjectReference target;
        [Inspect]
        public GameObjectReference trigger;

        Events.EventRouter sender;
        bool collided;
        bool started;

        public override void Init()
        {
            GameObject t = trigger;
            if (t != null)
            {
                sender = t.GetComponent<Events.EventRouter>();
            }
            // When the trigger has no EventRouter, sender stays null and Play always returns
            // false.
            if (sender != null)
            {
                sender.TriggerStayed += TriggerStayed;
            }
        }

        void FixedUpdate()
        {
            collided = false;
        }

        protected void TriggerStayed(object sender, Collider collider)
        {
            GameObject g = target;
            if (g != null && g == collider.gameObject)
            {
                collided = true;
            }
        }

        public override void Enable()
        {
            started = true;
        }

        public override bool Play()
        {
            if (!started || sender == null)
            {
                return false;
            }
            return collided;
        }

        public override void Disable()
        {
            started = false;
            base.Disable();
        }
    }
}
