/*
 * Logic action holding a TextID message and a DebugType set in the inspector. Its Play resolves on
 * the first call.
 */
namespace Logic
{
    using Inspector;
    using Localization;
    using UnityEngine;

    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Debug Message")]
    public class DebugMessageAction : LogicAction
    {
        [Inspect, SerializeField]
        private TextID message;
        [Inspect, SerializeField]
        private DebugType type;

        public override bool Play()
        {
            return true;
        }
    }
}
