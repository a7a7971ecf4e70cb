using System;
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    /// <summary>
    /// Raises OnChange with the new value on every set, after the value is stored.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Primitives/Shared Observable String", fileName = "NewSharedObservableString")]
    public class SharedObservableString : SharedString
    {
        public event Action<string> OnChange;

        public override string Value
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
