using System;
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    /// <summary>
    /// A float that is a constant, or the value of a shared variable when one is set.
    /// </summary>
    [Serializable]
    public class FlexibleFloat
    {
        [SerializeField]
        private float constant;
        [SerializeField]
        private SharedFloat variable;

        public FlexibleFloat(float constant)
        {
            this.constant = constant;
        }

        public float Value => variable != null ? variable.Value : constant;

        public static implicit operator float(FlexibleFloat flexible) => flexible.Value;
    }
}
