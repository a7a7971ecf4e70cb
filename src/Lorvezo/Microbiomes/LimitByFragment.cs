/*
 * Serializable Inspector pairing of a fragment prefab with a maximum amount, both exposed
 * read-only.
 */
using System;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.Serialization;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class LimitByFragment
    {
        public int MaxAmount => maxAmount;
        public FragmentView Fragment => fragment;

        [SerializeField, NonNull]
        private FragmentView fragment;
        /// <summary>
        /// FormerlySerializedAs keeps values saved under limitBy loading into maxAmount.
        /// </summary>
        [SerializeField, FormerlySerializedAs("limitBy")]
        private int maxAmount;
    }
}
