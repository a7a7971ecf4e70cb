using System;
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    /// <summary>
    /// Raises OnChange with the new value on every set, after the value is stored.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Primitives/Shared Observable Boolean", fileName = "NewSharedObservableBoolean")]
    public class SharedObservableBoolean : SharedBoolean
    {
        public event Action<bool> OnChange;

        public override bool Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                OnChange?.Invoke(value);
            }
        }
    }
}
