/*
 * Reload opens the panel on tutorial levels and closes it on any other level.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Panels;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class ReplayLevelWithTutorialButton : MonoBehaviour
    {
        [SerializeField] [NonNull] private TutorialSystem tutorialSystem;
        [SerializeField] [NonNull] private Panel panel;
        
        public void Reload()
        {
            panel.SetOpen(tutorialSystem.IsTutorialLevel);
        }
    }
}
