/*
 * Logic condition that becomes true once the target EventRouter raises MouseUpAsButton. Enable
 * clears the flag and subscribes; Disable unsubscribes. Play returns the flag, or false when there
 * is no target.
 */
namespace Logic
{
    using Events;
    using Inspector;
    using UnityEngine;

    [AddComponentMenu(""), Descriptor(Name = "Clicked Condition")]
    public class ClickedCondition : LogicCondition
    {
        [Inspect, SerializeField]
        private EventRouter target;

        private bool clicked = false;

        public override void Enable()
        {
            base.Enable();
            this.clicked = false;
            if (target != null) target.MouseUpAsButton += this.Click;
        }

        public override void Disable()
        {
            base.Disable();
            if (target != null) target.MouseUpAsButton -= this.Click;
        }

        public override bool Play()
        {
            if (target == null)
            {
                return false;
            }

            return clicked;
        }

        /// <summary>
        /// Raised by the router. The flag stays set until the next Enable.
        /// </summary>
        private void Click(object sender)
        {
            this.clicked = true;
        }
    }
}
