/*
 * Shows the turn count for the active level and plays the turn and medal animations when the count
 * changes. The value comes from the first goal's AfterTurns: when that is -1 it shows TurnCounter
 * - 1 with the medal panel, otherwise the turns left with the turn panel.
 */
using System;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Panels;
using TMPro;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class TurnsRemainingCounter : MonoBehaviour
    {
        [SerializeField] [NonNull] private StateManager stateManager;
        [SerializeField] [NonNull] private TextMeshProUGUI text;

        [SerializeField] [NonNull] private Animator turnIcon;
        [SerializeField] [NonNull] private Animator pulseMedal;

        [SerializeField] [NonNull] private Panel turnPanel;
        [SerializeField] [NonNull] private Panel medalPanel;
        
        [NonSerialized] private int lastAnimatedTurnCount = 1;
        
        public void Reload()
        {
            var turns = stateManager.ActiveState.Goals.Select(g => g.Definition.AfterTurns);
            if (turns.HasOnlyEqualValues() == false)
            {
                Debug.Log("The goals for this level do not share all the same AfterTurns value - the turns left countdown will be correct for the first one.");
            }

            // With no goals, FirstOrDefault yields 0, which takes the turns-left branch.
            var afterTurns = turns.FirstOrDefault();
            if (afterTurns == -1)
            {
                text.text = (stateManager.ActiveState.TurnCounter - 1).ToString();
                medalPanel.Open();
                turnPanel.Close();
            }
            else
            {
                // Example: AfterTurns 10 and TurnCounter 3 give 8; at TurnCounter 12 the result is
                // -1 and 0 is shown.
                var turnsLeft = (afterTurns - stateManager.ActiveState.TurnCounter) + 1;
                text.text = turnsLeft >= 0 ? turnsLeft.ToString() : 0.ToString();
                medalPanel.Close();
                turnPanel.Open();
            }

            // lastAnimatedTurnCount starts at 1, and Reset restores it, so nothing animates while
            // TurnCounter is 1 and each later change animates once.
            if (lastAnimatedTurnCount != stateManager.ActiveState.TurnCounter)
            {
                lastAnimatedTurnCount = stateManager.ActiveState.TurnCounter;
                Animate();
            }
        }

        public void Reset()
        {
            lastAnimatedTurnCount = 1;
        }

        [ContextMenu("Animate")]
        private void Animate()
        {
            turnIcon.SetTrigger("turn");
            pulseMedal.SetTrigger("pulse");
        }
    }
}
