// Stand-in for UnityEngine's Animator: parameters and the state last played, kept as state only.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string name) { return this.name == name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        string state;

        /// <summary>
        /// This stub switches to the new state at once; Unity applies a Play call on its next
        /// update.
        /// </summary>
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// This stub ignores layerIndex; Unity reports the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { name = state }; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
    }
}
