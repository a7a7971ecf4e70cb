using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lorvezo.AssetManagement
{
    /// <summary>
    /// Hands out sprites by name from its list.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Asset Management/Sprite Asset Provider", fileName = "SpriteAssetProvider")]
    public class SpriteAssetProvider : ScriptableObject
    {
        [SerializeField] List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// An unknown name logs an error and gives null.
        /// </summary>
        public Sprite GetAsset(string name)
        {
            var sprite = sprites.FirstOrDefault(s => s.name == name);
            if (sprite == null)
                Debug.LogError($"{nameof(SpriteAssetProvider)} {this.name} has no sprite named \"{name}\".");
            return sprite;
        }
    }
}
