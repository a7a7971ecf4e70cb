using UnityEngine;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// Identifies one level; tutorials are chained to levels by these assets.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Microbiomes/Level Definition", fileName = "LevelDefinition")]
    public class LevelDefinition : ScriptableObject
    {
    }
}
