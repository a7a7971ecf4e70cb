/*
 * Cycles game speed through the configured list, showing each entry's sprite and setting
 * Time.timeScale to its speed. Time.fixedDeltaTime is scaled by the same factor, starting from a
 * base value captured on the first Reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class SpeedButtonConfig
    {
        [SerializeField] [NonNull] private Sprite sprite;
        [SerializeField] private float speed = 1;

        public Sprite Sprite => sprite;
        public float Speed => speed;
    }
    
    public class SpeedButton : MonoBehaviour
    {
        [SerializeField] private List<SpeedButtonConfig> speeds = new List<SpeedButtonConfig>();
        [SerializeField] [NonNull] private Image image;
        
        [NonSerialized] private int index;
        [NonSerialized] private float baseFixedDeltaTime;

        public void Start()
        {
            Reload();
        }

        private void Reload()
        {
            // Zero means no base has been captured yet; later calls keep the first value so the
            // scaling never compounds. Example: base 0.02 and speed 2 give 0.04.
            if (baseFixedDeltaTime <= 0f)
            {
                baseFixedDeltaTime = Time.fixedDeltaTime;
            }

            // speeds needs at least one entry, since indexing an empty list throws.
            image.sprite = speeds[index].Sprite;
            Time.timeScale = speeds[index].Speed;
            Time.fixedDeltaTime = baseFixedDeltaTime * Time.timeScale;
        }

        public void Reset()
        {
            index = 0;
            Reload();
        }

        public void Cycle()
        {
            // Wraps around: with 3 entries, index 2 goes back to 0.
            index++;
            if (index >= speeds.Count())
            {
                index = 0;
            }

            Reload();
        }
    }
}
