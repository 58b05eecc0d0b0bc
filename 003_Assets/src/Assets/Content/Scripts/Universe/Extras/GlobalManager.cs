using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// This class defines a manager that maintains a collection of global actors.
    /// Each actors can be received and sent between logic block.
    /// </summary>
    [AdvancedInspector]
    public class GlobalManager : Manager<GlobalManager>
    {
        [Inspect]
        public LogicActor[] globalActors;

        /// <summary>
        /// When no manager instance exists, it is loaded through Universe.EditorLoad before the
        /// array is read.
        /// </summary>
        public static LogicActor[] GlobalActors
        {
            get
            {
                if (GlobalManager.Instance == null)
                {
                    Universe.EditorLoad(typeof(GlobalManager));
                }
                return GlobalManager.Instance.globalActors;
            }
        }
    }
}
