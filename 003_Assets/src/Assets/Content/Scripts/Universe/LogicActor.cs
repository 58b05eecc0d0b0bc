using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// This class defines an Actor which can be assigned to an Action or Condition.  Actors represent in-game objects, and usually
    /// point to a particular instance of such an object.  An Actor have an identical code interface to LogicForwardActor, which
    /// allows the game programmer to specify a default Actor to fulfill a role if no Actor is assigned.
    /// </summary>
    /// <example>
    /// A Character actor might assign a playerControl component, which has a parameter targetActor.  Often the playerControl component
    /// is not attached to the player GameObject.  In this case, it would make sense for the controller to have to a default reference
    /// to the Player actor if no actor is assigned.
    /// 
    /// // When targetActor is changed, gameObject is redetermined
    /// public override GameObject Instance
    /// {
    ///     set
    ///     {
    ///         base.Instance = value;
    ///         behaviour.target = value;
    ///     }
    /// }
    /// </example>
    /// <see>
    /// LogicActor, LogicForwardActor
    /// </see>
    [System.Serializable]
    [AdvancedInspector]
    public abstract class LogicActor : ComponentMonoBehaviour
    {
        protected LogicActor()
        {
        }

        /// <summary>
        /// Display name. The shown subclasses set a default in their constructors when this is
        /// empty.
        /// </summary>
        [SerializeField]
        protected string name = string.Empty;

        [Inspect]
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The GameObject this actor stands for. Several implementations ignore the setter, so
        /// assigning may have no effect.
        /// </summary>
        public abstract GameObject Instance
        {
            get;
            set;
        }

        /// <summary>
        /// The base versions do nothing. SpawnActor spawns in Enable and destroys in Disable, while
        /// GlobalActor and LogicReferenceActor keep Enable empty to hold their references.
        /// </summary>
        public virtual void Enable()
        {
        }

        public virtual void Disable()
        {
        }
    }
}
