/*
 * Asset holding one serialized boolean that every component referencing it reads and writes
 * through Value; setting it raises nothing.
 */
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    [CreateAssetMenu(menuName = "Lorvezo/Primitives/Shared Boolean", fileName = "NewSharedBoolean")]
    public class SharedBoolean : DynamicBoolean
    {
        [SerializeField]
        private bool value;

        public override bool Value
        {
            get => value;
            set => this.value = value;
        }
    }
}
