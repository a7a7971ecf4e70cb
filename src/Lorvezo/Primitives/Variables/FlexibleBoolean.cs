using System;
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    /// <summary>
    /// A boolean that is a constant, or the value of a shared variable when one is set.
    /// </summary>
    [Serializable]
    public class FlexibleBoolean
    {
        [SerializeField]
        private bool constant;
        [SerializeField]
        private DynamicBoolean variable;

        public FlexibleBoolean(bool constant)
        {
            this.constant = constant;
        }

        public bool Value => variable != null ? variable.Value : constant;
    }
}
