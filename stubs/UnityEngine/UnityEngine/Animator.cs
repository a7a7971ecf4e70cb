// Stand-in for Unity's Animator and its controller: named parameters set and read by the code.
using System.Collections.Generic;
using System.Linq;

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

    /// <summary>The controller asset; the host lists its parameters (stand-in only: Unity builds them in the editor).</summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public RuntimeAnimatorController AddParameter(string parameterName, AnimatorControllerParameterType type)
        {
            parameters.Add(new AnimatorControllerParameter { name = parameterName, type = type });
            return this;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorControllerParameter[] parameters => runtimeAnimatorController?.parameters.ToArray() ?? new AnimatorControllerParameter[0];

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(string name, bool value) => Set(StringToHash(name), value, name);
        public void SetBool(int id, bool value) => Set(id, value, id.ToString());
        public void SetInteger(string name, int value) => Set(StringToHash(name), value, name);
        public void SetInteger(int id, int value) => Set(id, value, id.ToString());
        public void SetFloat(string name, float value) => Set(StringToHash(name), value, name);
        public void SetFloat(int id, float value) => Set(id, value, id.ToString());
        public void SetTrigger(string name) => Set(StringToHash(name), true, name);
        public void SetTrigger(int id) => Set(id, true, id.ToString());
        public void ResetTrigger(string name) => Set(StringToHash(name), false, name);
        public void ResetTrigger(int id) => Set(id, false, id.ToString());

        /// <summary>A set trigger reads as true until it is reset.</summary>
        public bool GetBool(string name) => values.TryGetValue(StringToHash(name), out var value) && (bool)value;
        public int GetInteger(string name) => values.TryGetValue(StringToHash(name), out var value) ? (int)value : 0;
        public float GetFloat(string name) => values.TryGetValue(StringToHash(name), out var value) ? (float)value : 0f;

        private void Set(int id, object value, string name)
        {
            if (parameters.All(p => p.nameHash != id))
            {
                Debug.LogWarning($"Parameter '{name}' does not exist.");
                return;
            }
            values[id] = value;
        }
    }
}
