/*
 * Logic action that does nothing and resolves on its first Play.
 */
namespace Logic
{
    using Inspector;
    using UnityEngine;

    [AddComponentMenu(""), Descriptor(Name = "Empty Action")]
    public class EmptyAction : LogicAction
    {
        public override bool Play()
        {
            return true;
        }
    }
}
