/*
 * One tutorial rule: while the tutorial is at Step, a button holding PlaceableObject becomes
 * clickable with the given draggable and selectable flags, and reaching DeselectAt clears the info
 * panel selection.
 */
using System;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class PlaceableButtonInteractabilityEntry
    {
        [SerializeField] [NonNull] private PlaceableObject placeableObject;
        [SerializeField] private TutorialEnums.Step step;
        [SerializeField] private bool draggable;
        [SerializeField] private bool selectable;
        [SerializeField] private TutorialEnums.Step deselectAt;
        public PlaceableObject PlaceableObject => placeableObject;
        public TutorialEnums.Step Step => step;
        public bool Draggable => draggable;
        public bool Selectable => selectable;
        public TutorialEnums.Step DeselectAt => deselectAt;
    }
}
