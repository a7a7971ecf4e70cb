/*
 * Asset holding one serialized string; Value is virtual so SharedObservableString can raise
 * OnChange after storing.
 */
using UnityEngine;

namespace Lorvezo.Primitives.Variables
{
    [CreateAssetMenu(menuName = "Lorvezo/Primitives/Shared String", fileName = "NewSharedString")]
    public class SharedString : ScriptableObject
    {
        [SerializeField]
        private string value;

        public virtual string Value
        {
            get => value;
            set => this.value = value;
        }
    }
}
