using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    /// <summary>
    /// A boolean that lives in an asset, so several components can read and write the same value.
    /// </summary>
    public abstract class DynamicBoolean : ScriptableObject
    {
        public abstract bool Value { get; set; }
    }
}
