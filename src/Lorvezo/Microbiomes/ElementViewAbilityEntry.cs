/*
 * Serializable pair of an optional sprite and a description id, set in the Unity inspector and
 * exposed only through read-only properties.
 */
using System;
using Lorvezo.Extensions;
using Lorvezo.UIUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class ElementViewAbilityEntry
    {
        [SerializeField]
        private Sprite? sprite;

        public Sprite? Sprite => sprite;
        public string DescriptionId => descriptionId;

        [SerializeField]
        private string descriptionId = string.Empty;
    }
}
