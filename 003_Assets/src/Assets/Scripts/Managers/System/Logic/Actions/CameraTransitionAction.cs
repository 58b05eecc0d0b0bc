/*
 * Logic action that passes the main camera's CameraBehaviour to the configured transition context
 * and resolves on its first Play. If there is no main camera or no such component, it resolves
 * without doing anything. Copy forwards to the context.
 */
namespace Logic
{
    using Cameraman;
    using Inspector;
    using UnityEngine;

    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Camera Transition")]
    public class CameraTransitionAction : LogicAction
    {
        [Inspect, SerializeField, DisplayAsParent]
        private CameraTransitionContext context;

        public override bool Play()
        {
            if (Camera.main == null)
            {
                return true;
            }

            CameraBehaviour behaviour = Camera.main.GetComponent<CameraBehaviour>();
            if (behaviour == null)
            {
                return true;
            }

            context.Transition(behaviour);
            return true;
        }

        public override void Copy()
        {
            context.Copy();
        }
    }
}
