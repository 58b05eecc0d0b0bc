/*
 * Null is stored as an empty string and reads back as null; a stored name that Type.GetType cannot
 * resolve also reads back as null.
 */
using System;
using UnityEngine;

namespace Utils
{
    // A serializable System.Type, kept as its assembly-qualified name.
    [Serializable]
    public class TypeWrapper
    {
        [SerializeField]
        private string typeName = string.Empty;

        public Type Type
        {
            get { return string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName); }
            set { typeName = value == null ? string.Empty : value.AssemblyQualifiedName; }
        }
    }
}
