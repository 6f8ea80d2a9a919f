// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine): the current state by name, Play,
// parameters, speed, and normalizedTime advancing with scaled time over a state length of one second.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        const float StateLength = 1f;

        string stateName = "";
        float normalizedTime;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        // Plays a state at once. Without a time, a state already current goes on, another starts at 0.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == this.stateName) return;
                normalizedTime = 0f;
            }
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(normalizedTime, StateLength);
        }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetInteger(string name, int value) { ints[name] = value; }

        // Called once a frame for every enabled Animator on an active object, after Update (Time.deltaTime).
        internal void Advance(float dt)
        {
            normalizedTime += dt * speed / StateLength;
        }
    }

    public partial struct AnimatorStateInfo
    {
        readonly float time;
        readonly float stateLength;

        internal AnimatorStateInfo(float normalizedTime, float length)
        {
            time = normalizedTime;
            stateLength = length;
        }

        public float normalizedTime { get { return time; } }

        public float length { get { return stateLength; } }
    }
}
