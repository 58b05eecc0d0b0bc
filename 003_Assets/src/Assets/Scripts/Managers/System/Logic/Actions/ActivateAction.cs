/*
 * Logic action that sets each referenced GameObject active or inactive, skipping references that
 * resolve to null, and resolves on its first Play.
 */
namespace Logic
{
    using Inspector;
    using UnityEngine;

    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Activate GameObject")]
    public class ActivateAction : LogicAction
    {
        [Inspect, SerializeField]
        private LogicReference[] targets;
        [Inspect, SerializeField]
        private bool activate = true;

        public override bool Play()
        {
            for (int i = 0; i < this.targets.Length; i++)
            {
                GameObject target = (GameObject)this.targets[i];
                if (target == null)
                {
                    continue;
                }
                target.SetActive(this.activate);
            }
            return true;
        }
    }
}
