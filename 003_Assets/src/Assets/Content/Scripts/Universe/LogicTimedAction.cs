using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// This class defines an action that takes over time to complete.  A timed action's action length can be controller by the
    /// logic author with the Slider tool (shown as yellow arrows), so that the author can control the timing with fine granularity.
    /// </summary>
    public abstract class LogicTimedAction : LogicAction
    {
        protected LogicTimedAction()
        {
        }

        [SerializeField]
        protected float actionLength = 1;

        [Inspect]
        public float ActionLength
        {
            get
            {
                return actionLength;
            }
            set
            {
                // Negative values are clamped to 0; for example, -2 becomes 0. Only this setter
                // clamps, so values written to the field directly are not checked.
                actionLength = Mathf.Clamp(value, 0, float.MaxValue);
            }
        }
    }
}
