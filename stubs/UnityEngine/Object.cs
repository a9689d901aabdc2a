// Stand-in for UnityEngine.Object: Unity's null for destroyed objects, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        internal bool destroyed;
        string objectName;
        public HideFlags hideFlags;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return PlayerLoop.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)PlayerLoop.Clone(original); }
        public static void Destroy(Object obj) { PlayerLoop.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent == null) go.keep = true;
            else Debug.LogWarning("DontDestroyOnLoad: " + go.name + " is not a root object");
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
    }
}
