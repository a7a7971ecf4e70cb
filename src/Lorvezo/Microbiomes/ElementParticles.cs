/*
 * Plays an element's particle effects. Eat-in-place and special production play on fixed systems.
 * Suck and production effects are pooled copies of a template, aimed at a world position.
 * ElementTransform is the parent object, used as the reference point for aiming. The pools are
 * built in Awake, under this transform, and the templates are hidden in Start, so only popped
 * copies are ever visible.
 */
using System;
using Lorvezo.MemoryManagement;
using UnityEngine;
using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    public class ElementParticles : MonoBehaviour
    {
        [SerializeField] [NonNull] private ParticleSystem eatParticles;
        [SerializeField] [NonNull] private ParticleSystem suckFoodParticles;
        [SerializeField] [NonNull] private ParticleSystem productionParticles;
        [SerializeField] [NonNull] private ParticleSystem specialProductionParticles;

        /// <summary>
        /// The element's position is taken from the parent, so this component has to sit directly
        /// under the element object.
        /// </summary>
        private Transform ElementTransform => transform.parent;
        
        [NonSerialized] private HashedPool<ParticleSystem> productionPool;
        [NonSerialized] private HashedPool<Transform> suckPool;

        private void Awake()
        {
            productionPool = new HashedPool<ParticleSystem>(transform);
            suckPool = new HashedPool<Transform>(transform);
        }

        private void Start()
        {
            productionParticles.gameObject.SetActive(false);
            suckFoodParticles.transform.parent.gameObject.SetActive(false);
        }

        public void ShowEatParticles(Vector3 fromWorldPos)
        {
            // A source at the element's exact position needs no direction, so the fixed eat effect
            // plays instead of a pooled suck effect.
            if (ElementTransform.position == fromWorldPos)
            {
                eatParticles.Play();
                return;
            }
            
            // The template's parent is pooled, not the particle system itself. The copy carries
            // its own child system, which is found and played below.
            Transform suckTransform = suckPool.Pop(suckFoodParticles.transform.parent);
            RotateTransform(suckTransform, suckFoodParticles.transform.parent.localRotation, fromWorldPos);
            suckTransform.gameObject.SetActive(true);
            suckTransform.GetComponentInChildren<ParticleSystem>().Play();
        }
        
        public void ShowProductionParticles(Vector3 toWorldPos)
        {
            ParticleSystem productionSystem = productionPool.Pop(productionParticles);
            RotateTransform(productionSystem.transform, productionParticles.transform.localRotation, toWorldPos);
            productionSystem.gameObject.SetActive(true);
            productionSystem.Play();
        }

        public void ShowSpecialProductionParticles()
        {
            specialProductionParticles.Play();
        }

        /// <summary>
        /// For a distinct target, the copy is recentred and turned toward the target flattened to
        /// its own height, so it turns only around the vertical axis. The template's local rotation
        /// is then added as an offset. For the element's own position it takes the template
        /// rotation, offset -0.5 on local z.
        /// </summary>
        private void RotateTransform(Transform transform, Quaternion originalLocalRotation, Vector3 toWorldPos)
        {
            if (toWorldPos != ElementTransform.position)
            {
                transform.localPosition = Vector3.zero;
                Vector3 flattenedPosition = new Vector3(toWorldPos.x, transform.position.y, toWorldPos.z);
                transform.LookAt(flattenedPosition);
                transform.Rotate(originalLocalRotation.eulerAngles);
            }
            else
            {
                transform.localRotation = originalLocalRotation;
                transform.localPosition = new Vector3(0, 0, -0.5f);
            }
        }
        
        public void ResetParticles()
        {
            // The pools exist only after Awake. The null checks let this run earlier, in which
            // case only the fixed systems are stopped.
            productionPool?.ReleaseAll();
            suckPool?.ReleaseAll();
            eatParticles.Stop();
            specialProductionParticles.Stop();
        }
    }
}
