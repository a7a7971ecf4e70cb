/*
 * Flies one particle system from a world position to the stock button that shows the given state,
 * over flightTime seconds, then refreshes that button's text and calls onCompleted. Show picks the
 * button and starts the Fly coroutine, which moves the particles frame by frame.
 */
using System;
using System.Collections;
using System.Linq;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// Particles that fly from a produced piece to its stock button, whose count is refreshed when
    /// they arrive.
    /// </summary>
    public class UIProductionParticles : MonoBehaviour
    {
        [SerializeField, NonNull]
        private ParticleSystem particles;
        [SerializeField, NonNull]
        private AvailableElementsController availableElementsController;
        [SerializeField]
        private float flightTime = 1f;

        public void Show(Vector3 from, AvailableElementDefinition.AvailableElementState stock, Action onCompleted)
        {
            // Matches by reference, so only the very state instance the button holds counts, not
            // an equal one.
            var button = availableElementsController.Iterator.FirstOrDefault(b => ReferenceEquals(b.Content, stock));
            StartCoroutine(Fly(from, button, onCompleted));
        }

        private IEnumerator Fly(Vector3 from, AvailableElementButton button, Action onCompleted)
        {
            var to = button.transform.position;
            particles.transform.position = from;
            particles.Play();
            for (var time = 0f; time < flightTime; time += Time.deltaTime)
            {
                // The fraction time / flightTime stays below 1 inside the loop, so the exact end
                // position is set after it.
                particles.transform.position = Vector3.Lerp(from, to, time / flightTime);
                yield return null;
            }

            particles.transform.position = to;
            particles.Stop();
            button.ReloadText();
            onCompleted();
        }
    }
}
