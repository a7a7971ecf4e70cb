using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Audio
{
    /// <summary>
    /// Lets a sound be played by reference to this component.
    /// </summary>
    public class AudioSourceAccessor : MonoBehaviour
    {
        [SerializeField, NonNull]
        private AudioSource audioSource;

        public void Play() => audioSource.Play();
    }
}
