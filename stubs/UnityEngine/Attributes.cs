// Stand-in for UnityEngine's inspector and component attributes.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;
        /// <summary>
        /// Takes one type here; Unity also accepts two or three.
        /// </summary>
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
