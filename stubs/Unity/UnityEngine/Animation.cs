// Stand-in for the Unity engine's Animator and Animation: they hold the parameters, triggers,
// states and clips the code sets and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == hash;
    }

    public class Animator : Behaviour
    {
        /// <summary>The values set through the parameter calls, by name; triggers stay set until reset.</summary>
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        /// <summary>The states asked for with Play, in order.</summary>
        public readonly List<string> PlayedStates = new List<string>();
        /// <summary>
        /// Always false here, while Unity reports true during a transition between states.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public void SetTrigger(string name) => Parameters[name] = true;
        public void ResetTrigger(string name) => Parameters.Remove(name);
        public void SetBool(string name, bool value) => Parameters[name] = value;
        public bool GetBool(string name) => Parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void Play(string stateName) => PlayedStates.Add(stateName);
        /// <summary>
        /// The layer and normalized time are ignored here and only the state name is recorded,
        /// while Unity starts the state on that layer at that time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
        /// <summary>The last state played, finished (normalizedTime 1).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { hash = PlayedStates.Count == 0 ? 0 : StringToHash(PlayedStates[PlayedStates.Count - 1]), normalizedTime = 1f };
        /// <summary>
        /// Hashes here come from string.GetHashCode, not from Unity's own hash, so they need not
        /// equal the values Unity gives.
        /// </summary>
        public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip?.length ?? 0;
    }

    /// <summary>Plays by the frame loop's clock: a clip counts as playing until its length has passed.</summary>
    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;
        float startedAt;
        public AnimationClip clip { get; set; }
        public bool isPlaying => playing != null && Time.time - startedAt < playing.length;
        public AnimationState this[string name] => states.Find(s => s.name == name);
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            var s = this[animation] ?? (clip != null && clip.name == animation ? AddState(clip, animation) : null);
            if (s == null) return false;
            playing = s; startedAt = Time.time;
            return true;
        }
        public void Stop() => playing = null;
        public bool IsPlaying(string name) => isPlaying && playing.name == name;
        AnimationState AddState(AnimationClip c, string name) { var s = new AnimationState { clip = c, name = name }; states.Add(s); return s; }
        public System.Collections.IEnumerator GetEnumerator() => states.GetEnumerator();
    }
}
