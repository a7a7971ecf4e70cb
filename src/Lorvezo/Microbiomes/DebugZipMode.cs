/*
 * Toggles a debug fast-forward mode: it switches Time.timeScale to zipTimeScale and back, updates
 * a label, and scales the physics step to match.
 */
using System;

using UnityEngine;
using Lorvezo.Internal.NonNull;
using UnityEngine.UI;
using TMPro;

namespace Lorvezo.Microbiomes
{
    public class DebugZipMode : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField, NonEmpty]
        private float zipTimeScale = 20.0f;

        [Header("References")]
        [SerializeField, NonNull]
        private TextMeshProUGUI text = null!;

        [NonSerialized]
        private bool on = false;
        [NonSerialized]
        private float originalTimeScale;

        public void Toggle()
        {
            // Read before any change, because the physics step is scaled by the ratio of the new
            // scale to the old one.
            var previousTimeScale = Time.timeScale;
            if(on){
                Time.timeScale = originalTimeScale;
                text.text = "Zip Mode (Is Off)";
            } else {
                // Saved when switching on, so switching off restores whatever scale was in effect
                // before, not necessarily 1.
                originalTimeScale = Time.timeScale;
                Time.timeScale = zipTimeScale;
                text.text = "Zip Mode (Is On)";
            }

            on = !on;
            // Scales the physics step with the time scale: switching on at 20 turns 0.02 into 0.4,
            // and switching off turns it back.
            Time.fixedDeltaTime *= Time.timeScale / previousTimeScale;
        }
    }
}
