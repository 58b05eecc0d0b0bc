/*
 * Tests a VariableBehaviour with the chosen comparison. When Reference is Variable, it compares
 * against the Comparaison behaviour's container. Otherwise it compares against the value held in
 * this block's own Container. Play is false when no variable is assigned.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// When evaluated, compares a variable condition to a specified value.
    /// This block is true when the comparison value is met, false otherwise.
    /// </summary>
    [Descriptor(Name = "Compare Variable")]
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class CompareVariableCondition : LogicCondition
    {
        [SerializeField]
        VariableBehaviour variable;
        [SerializeField]
        Variable.VariableCompare condition;
        [SerializeField]
        Variable.VariableReference reference;
        [SerializeField]
        VariableBehaviour comparaison;
        /// <summary>
        /// Initialized so that the inline comparison value exists before anything is set in the
        /// inspector.
        /// </summary>
        [SerializeField]
        Variable.VariableContainer container = new Variable.VariableContainer();

        [Inspect]
        public VariableBehaviour Variable
        {
            get
            {
                return variable;
            }
            set
            {
                variable = value;
            }
        }

        /// <summary>
        /// Shown in the inspector only while IsVariable returns true, so a comparison is picked
        /// only after a variable is assigned.
        /// </summary>
        [Inspect("IsVariable"), Restrict("RestrictCondition")]
        public Variable.VariableCompare Condition
        {
            get
            {
                return condition;
            }
            set
            {
                condition = value;
            }
        }

        public bool IsVariable()
        {
            return variable != null;
        }

        [Inspect]
        public Variable.VariableReference Reference
        {
            get
            {
                return reference;
            }
            set
            {
                reference = value;
            }
        }

        [Inspect("IsRefVariable")]
        public VariableBehaviour Comparaison
        {
            get
            {
                return comparaison;
            }
            set
            {
                comparaison = value;
            }
        }

        public bool IsRefVariable()
        {
            // global:: is required because, in an expression, the name Variable resolves to this
            // class's Variable property rather than to the Variable type.
            return reference == global::Variable.VariableReference.Variable;
        }

        /// <summary>
        /// Used by Play only when Reference is not Variable.
        /// </summary>
        [DisplayAsParent, Inspect("IsRefVariable", false)]
        public Variable.VariableContainer Container
        {
            get
            {
                return container;
            }
            set
            {
                container = value;
            }
        }

        public override bool Play()
        {
            if (variable == null)
            {
                return false;
            }

            if (reference == global::Variable.VariableReference.Variable)
            {
                // A missing comparison behaviour makes the condition false instead of calling
                // Compare.
                return comparaison != null && global::Variable.VariableContainer.Compare(variable.Container, comparaison.Container, condition);
            }
            
            // Any Reference value other than Variable falls through to here and compares against
            // the inline container.
            return global::Variable.VariableContainer.Compare(variable.Container, container, condition);
        }
    }
}
