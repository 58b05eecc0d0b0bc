/*
 * Logic action that sets the enabled property on every component of one chosen type on each
 * referenced GameObject, resolving on its first Play. The type is stored in a serializable
 * TypeWrapper and exposed through the Type property. The inspector's choices for Type come from
 * ValidComponents. Play writes enabled through reflection, so it works on any component type that
 * has such a property.
 */
namespace Logic
{
    using Inspector;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;
    using Utils;

    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Enable Component")]
    public class EnableAction : LogicAction
    {
        [Inspect, SerializeField]
        private LogicReference[] targets;
        [Inspect, SerializeField]
        private bool activate = true;
        [SerializeField]
        private TypeWrapper type = new TypeWrapper();

        [Inspect, Restrict("ValidComponents")]
        public Type Type
        {
            get { return type.Type; }
            set { type.Type = value; }
        }

        /// <summary>
        /// Scans every loaded assembly for concrete Component subclasses with an enabled property
        /// and returns them sorted by name. The reflection runs over all types on each call.
        /// </summary>
        public IList ValidComponents()
        {
            var output = new List<object>();

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                var types = assembly.GetTypes();
                foreach (var type in types)
                {
                    var enabledProperty = type.GetProperty("enabled");
                    if (typeof(Component).IsAssignableFrom(type) && type != typeof(Component) && !type.IsAbstract && enabledProperty != null)
                    {
                        output.Add(type);
                    }
                }
            }

            output.Sort((x, y) => string.Compare(x.ToString(), y.ToString()));
            return output;
        }


        public override bool Play()
        {
            for (int i = 0; i < this.targets.Length; i++)
            {
                GameObject target = (GameObject)this.targets[i];
                if (target == null)
                {
                    continue;
                }
                // GetComponents also returns subclasses of the chosen type. References that
                // resolve to null are skipped.
                var components = target.GetComponents(this.type.Type);
                foreach (var component in components)
                {
                    var prop = component.GetType().GetProperty("enabled");
                    if (prop != null)
                        prop.SetValue(component, activate, new object[] { });
                }
            }
            return true;
        }
    }
}
