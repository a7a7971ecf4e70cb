/*
 * Gives each element sound event its own play method, and each method forwards to a separate
 * inspector-assigned AudioSourceAccessor. The class keeps no state, so callers choose which sound
 * plays simply by which method they call.
 */
using Lorvezo.Audio;
using UnityEngine;
using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    public class ElementAudio : MonoBehaviour
    {
        [Header("References")]
        [SerializeField, NonNull] private AudioSourceAccessor eatFoodAudioSourceAccessor;
        [SerializeField, NonNull] private AudioSourceAccessor growFoodAudioSourceAccessor;
        [SerializeField, NonNull] private AudioSourceAccessor elementMoveAudioSourceAccessor;
        [SerializeField, NonNull] private AudioSourceAccessor elementDuplicationAudioSourceAccessor;
        [SerializeField, NonNull] private AudioSourceAccessor elementLooseLifeAudioSourceAccessor;
        [SerializeField, NonNull] private AudioSourceAccessor elementDieAudioSourceAccessor;
        
        /// <summary>
        /// Each method plays only its own accessor and never touches the others.
        /// </summary>
        public void PlayLooseLife() => elementLooseLifeAudioSourceAccessor.Play();
        public void PlayDie() => elementDieAudioSourceAccessor.Play();
        public void PlayDuplication() => elementDuplicationAudioSourceAccessor.Play();
        public void PlayMove() => elementMoveAudioSourceAccessor.Play();
        public void PlayGrowFood() => growFoodAudioSourceAccessor.Play();
        public void PlayEatFood() => eatFoodAudioSourceAccessor.Play();
    }
}
