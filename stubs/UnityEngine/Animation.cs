// Stand-in for the engine's Animator (triggers and the current state of layer 0) and ParticleSystem.
// No clips play: a set trigger moves the animator into the state of the same name at its next update.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly List<string> triggers = new List<string>();
        string state = "Idle";

        public void SetTrigger(string name)
        {
            triggers.Remove(name);
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        // One transition an update: the oldest set trigger is taken and used up.
        void Update()
        {
            if (triggers.Count == 0) return;
            state = triggers[0];
            triggers.RemoveAt(0);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name)
        {
            this.name = name;
        }

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
