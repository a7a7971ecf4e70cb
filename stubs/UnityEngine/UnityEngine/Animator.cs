// Stand-in for Unity's Animator and its controller: named parameters, a looping default clip, and
// clips played by triggers whose AnimationEvents are sent to the components of the animator's object.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash => Animator.StringToHash(name);
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public struct AnimatorStateInfo
    {
        /// <summary>Whole part: completed loops; fraction: progress in the current one.</summary>
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    /// <summary>
    /// The controller asset. The host lists its parameters, the clip its entry state loops and the
    /// clip each trigger plays (stand-in only: Unity builds these in the editor).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public readonly Dictionary<int, AnimationClip> clipsByTrigger = new Dictionary<int, AnimationClip>();
        public AnimationClip defaultClip { get; set; } = new AnimationClip();

        public RuntimeAnimatorController AddParameter(string parameterName, AnimatorControllerParameterType type)
        {
            parameters.Add(new AnimatorControllerParameter { name = parameterName, type = type });
            return this;
        }

        public RuntimeAnimatorController AddTriggerClip(string trigger, AnimationClip clip)
        {
            AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            clipsByTrigger[Animator.StringToHash(trigger)] = clip;
            return this;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly Queue<AnimationClip> queued = new Queue<AnimationClip>();
        private AnimationClip playing;
        private float elapsed;

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorControllerParameter[] parameters => runtimeAnimatorController?.parameters.ToArray() ?? new AnimatorControllerParameter[0];

        private AnimationClip Current => playing ?? runtimeAnimatorController?.defaultClip;

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(string name, bool value) => Set(StringToHash(name), value, name);
        public void SetInteger(string name, int value) => Set(StringToHash(name), value, name);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value, name);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(string name) => Set(StringToHash(name), false, name);
        public void ResetTrigger(int id) => Set(id, false, id.ToString());

        /// <summary>A trigger with a clip is consumed: its clip plays at the next update, or after the one playing.</summary>
        public void SetTrigger(int id)
        {
            if (runtimeAnimatorController != null && runtimeAnimatorController.clipsByTrigger.TryGetValue(id, out var clip)) queued.Enqueue(clip);
            else Set(id, true, id.ToString());
        }

        /// <summary>A set trigger reads as true until it is reset or consumed.</summary>
        public bool GetBool(string name) => values.TryGetValue(StringToHash(name), out var value) && (bool)value;
        public int GetInteger(string name) => values.TryGetValue(StringToHash(name), out var value) ? (int)value : 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var length = Current?.length ?? 0f;
            return new AnimatorStateInfo { length = length, normalizedTime = length > 0f ? elapsed / length : 0f };
        }

        /// <summary>Back to the entry state from its start, parameters and queue cleared.</summary>
        public void Rebind()
        {
            values.Clear();
            queued.Clear();
            playing = null;
            elapsed = 0f;
        }

        private void Set(int id, object value, string name)
        {
            if (parameters.All(p => p.nameHash != id))
            {
                Debug.LogWarning($"Parameter '{name}' does not exist.");
                return;
            }
            values[id] = value;
        }

        /// <summary>Advances the playing clip, sending the events whose time passes; the entry clip only loops.</summary>
        internal void Advance(float deltaTime)
        {
            if (playing == null && queued.Count > 0)
            {
                playing = queued.Dequeue();
                elapsed = 0f;
                Fire(playing, -1f, 0f);
            }
            var clip = playing;
            var from = elapsed;
            elapsed += deltaTime;
            if (clip == null) return;
            Fire(clip, from, elapsed);
            if (playing != clip || elapsed < clip.length) return;
            playing = null;
            elapsed = 0f;
        }

        private void Fire(AnimationClip clip, float after, float upTo)
        {
            foreach (var animationEvent in clip.events.Where(e => e.time > after && e.time <= upTo).ToList()) SendEvent(animationEvent);
        }

        private void SendEvent(AnimationEvent animationEvent)
        {
            var received = false;
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                var method = behaviour.GetType().GetMethod(animationEvent.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null) continue;
                received = true;
                try
                {
                    method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { animationEvent.stringParameter });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            if (!received) Debug.LogError($"'{name}' AnimationEvent '{animationEvent.functionName}' has no receiver!");
        }
    }
}
