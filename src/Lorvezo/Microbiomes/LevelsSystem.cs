/*
 * Shared asset that holds the current level definition set on it and exposes it read-only.
 */
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [CreateAssetMenu(menuName = "Lorvezo/Microbiomes/Systems/LevelsSystem", fileName = "LevelsSystem")]
    public class LevelsSystem : ScriptableObject
    {
        [SerializeField]
        private LevelDefinition currentLevel;

        public LevelDefinition CurrentLevel => currentLevel;
    }
}
