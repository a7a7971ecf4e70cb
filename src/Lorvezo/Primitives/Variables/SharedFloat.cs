/*
 * Asset holding one serialized float, which FlexibleFloat reads in place of its constant when one
 * is assigned.
 */
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    [CreateAssetMenu(menuName = "Lorvezo/Primitives/Shared Float", fileName = "NewSharedFloat")]
    public class SharedFloat : ScriptableObject
    {
        [SerializeField]
        private float value;

        public float Value
        {
            get => value;
            set => this.value = value;
        }
    }
}
