using System;
using System.Collections.Generic;
using System.Reflection;
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// The base class for a logic block, an Action or a Condition.
    /// By default, a LogicActor points to the actor specified by its owner, and AvailableActors are those set by the owner.
    /// </summary>
    [AdvancedInspector]
    public abstract class LogicBlock : ComponentMonoBehaviour, ILogicOwner
    {
        /// <summary>
        /// Conditions return whether they hold. The shown actions return true once their work is
        /// done or when it does not apply.
        /// </summary>
        public abstract bool Play();

        /// <summary>
        /// Initializes this logic block.  This is called when the Universe is reset.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Enable this logic block.  This is called directly before the first Play(), or after a Disable().
        /// </summary>
        public virtual void Enable()
        {
        }

        /// <summary>
        /// Called while GUI is drawn. The base draws nothing, and GUIButtonCondition draws its
        /// button here.
        /// </summary>
        public virtual void Draw()
        {
        }

        /// <summary>
        /// Disable this logic block.  This is called when logic sequence terminates normally or is terminated.  When a logic
        /// block is pooled, this can be used to reset the block to prepare for reuse.
        /// </summary>
        public virtual void Disable()
        {
        }

        /// <summary>
        /// Called when this block is copied from within the editor.  Define any behavior that needs to be reset on copied blocks.
        /// </summary>
        public virtual void Copy()
        {
        }

        /// <summary>
        /// The actor given by the owner of this block, or null if the owner has none.
        /// </summary>
        public LogicActor Actor
        {
            get
            {
                // Only owners that implement ILogicOwner supply an actor. Any other owner gives
                // null.
                ILogicOwner owner = Owner as ILogicOwner;
                if (owner != null)
                {
                    return owner.Actor;
                }

                return null;
            }
        }

        /// <summary>
        /// Rebuilt on every read, with global actors first and then the owner's. For example, 2
        /// global and 3 owner actors give 5 entries, with the globals at indices 0 and 1.
        /// </summary>
        public LogicActor[] AvailableActors
        {
            get
            {
                List<LogicActor> actors = new List<LogicActor>();
                actors.AddRange(GlobalManager.GlobalActors);
                if (Owner == null)
                {
                    return actors.ToArray();
                }

                ILogicOwner owner = Owner as ILogicOwner;
                if (owner == null)
                {
                    return actors.ToArray();
                }

                actors.AddRange(owner.AvailableActors);
                return actors.ToArray();
            }
        }

        public override string ToString()
        {
            // Uses the first Descriptor found, inherited ones included. Without one, it falls back
            // to the default ToString.
            object[] attributes = GetType().GetCustomAttributes(typeof(DescriptorAttribute), true);
            if (attributes.Length == 0)
            {
                return base.ToString();
            }

            DescriptorAttribute descriptor = attributes[0] as DescriptorAttribute;

            return descriptor.Name;
        }
    }
}
