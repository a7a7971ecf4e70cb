using System;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// The placeable shown in the info panel, shared between the board and the HUD; OnChange is
    /// raised on every set.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Microbiomes/Shared Placeable Object", fileName = "SharedPlaceableObject")]
    public class SharedPlaceableObject : ScriptableObject
    {
        [NonSerialized]
        private PlaceableObject value;

        public event Action<PlaceableObject> OnChange;

        public PlaceableObject Value
        {
            get => value;
            set
            {
                this.value = value;
                OnChange?.Invoke(value);
            }
        }
    }
}
