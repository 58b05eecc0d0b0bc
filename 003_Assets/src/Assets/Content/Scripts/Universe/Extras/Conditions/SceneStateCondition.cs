using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Evalutes whether the state of the scene manager is at a specified state.
    /// This block will be true when the state is matched, false when it isn't.
    /// </summary>
    [Descriptor(Name = "Scene State Condition")]
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class SceneStateCondition : LogicCondition
    {
        [Inspect]
        [SerializeField]
        Stage.Stage scene;
        [Inspect]
        [SerializeField]
        Stage.SceneState state;

        /// <summary>
        /// False when no stage is assigned. Otherwise true only while the stage's State equals the
        /// chosen state.
        /// </summary>
        public override bool Play()
        {
            if (scene == null)
            {
                return false;
            }

            return scene.State == state;
        }
    }
}
