using UnityEngine;

namespace Lorvezo.Projects.Runtime
{
    /// <summary>
    /// Settings of the project that the running game reads, such as the build number.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Projects/Project Settings", fileName = "LorvezoProjectSettings")]
    public class LorvezoProjectSettings : ScriptableObject
    {
        [SerializeField] int internalBuildNumber;

        public int InternalBuildNumber => internalBuildNumber;
    }
}
