/*
 * Shows prediction markers for an element. Move, produce and produce-sugar markers are popped from
 * one pool keyed by template, then either placed at a target or aimed toward it. The consume
 * marker is a single template that is switched on and off. ResetPredictions clears move, produce
 * and consume, and ResetProduceSugarIndicators clears sugar markers on their own, so the two
 * groups can be reset separately. The pool is created in Start, so the show and reset methods
 * depend on Start having run.
 */
using System;
using Lorvezo.MemoryManagement;
using UnityEngine;
using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    public class PredictionIndicatorController : MonoBehaviour
    {
        [SerializeField] [NonNull] private SpriteRenderer produceIndicatorTemplate;
        [SerializeField] [NonNull] private SpriteRenderer moveIndicatorTemplate;
        [SerializeField] [NonNull] private SpriteRenderer consumeIndicatorTemplate;
        [SerializeField] [NonNull] private SpriteRenderer produceSugarIndicatorTemplate;
        
        private Transform ElementTransform => transform.parent;
        
        /// <summary>
        /// Hashes of the two triggers set on the Animator found under each move marker.
        /// </summary>
        private static readonly int Diagonal = Animator.StringToHash("diagonal");
        private static readonly int Parallel = Animator.StringToHash("parallel");
        
        [NonSerialized] private HashedPool<SpriteRenderer> pool;

        private void Start()
        {
            pool = new HashedPool<SpriteRenderer>(transform);
            produceIndicatorTemplate.gameObject.SetActive(false);
            moveIndicatorTemplate.gameObject.SetActive(false);
            consumeIndicatorTemplate.gameObject.SetActive(false);
            produceSugarIndicatorTemplate.gameObject.SetActive(false);
        }

        public void ShowMoveIndicator(Vector3 toWorldPos)
        {
            Animator anim = PointSpriteRenderer(moveIndicatorTemplate, toWorldPos).GetComponentInChildren<Animator>();
            // A target counts as diagonal when it differs from the template's world position in
            // both x and z. Example: template at x 0, z 0 and target at (1, _, 1) gives Diagonal,
            // while (1, _, 0) gives Parallel. Resetting the other trigger stops a pending one from
            // an earlier call firing as well.
            if (toWorldPos.x != moveIndicatorTemplate.transform.position.x && toWorldPos.z != moveIndicatorTemplate.transform.position.z)
            {
                anim.ResetTrigger(Parallel);
                anim.SetTrigger(Diagonal);
                return;
            }
            anim.ResetTrigger(Diagonal);
            anim.SetTrigger(Parallel);
        }

        public void ShowProduceIndicator(Vector3 toWorldPos)
        {
            PlaceSpriteRenderer(produceIndicatorTemplate, toWorldPos);
        }
        
        public void ShowProduceSugarIndicator(Vector3 toWorldPos)
        {
            PointSpriteRenderer(produceSugarIndicatorTemplate, toWorldPos);
        }

        public void ResetProduceSugarIndicators()
        {
            pool.ReleaseFrom(produceSugarIndicatorTemplate);
        }

        /// <summary>
        /// The consume marker is the template itself, not a pooled copy, so only one can show at a
        /// time.
        /// </summary>
        public void ShowConsumeIndicator() => consumeIndicatorTemplate.gameObject.SetActive(true);

        /// <summary>
        /// Moves the copy to the target's x and z but keeps its own height and rotation.
        /// </summary>
        private void PlaceSpriteRenderer(SpriteRenderer template, Vector3 toWorldPos)
        {
            SpriteRenderer renderer = pool.Pop(template);
            renderer.gameObject.SetActive(true);
            renderer.transform.position = new Vector3(toWorldPos.x, renderer.transform.position.y, toWorldPos.z);
        }
        
        /// <summary>
        /// Uses the same aiming as the particle copies. A distinct target is faced, flattened to
        /// the marker's height, with the template rotation added. The element's own position gets
        /// the template rotation and a -0.5 local z offset.
        /// </summary>
        private SpriteRenderer PointSpriteRenderer(SpriteRenderer template, Vector3 toWorldPos)
        {
            SpriteRenderer renderer = pool.Pop(template);
            renderer.gameObject.SetActive(true);
            if (toWorldPos != ElementTransform.position)
            {
                renderer.transform.localPosition = Vector3.zero;
                Vector3 flattenedPosition = new Vector3(toWorldPos.x, renderer.transform.position.y, toWorldPos.z);
                renderer.transform.LookAt(flattenedPosition);
                renderer.transform.Rotate(template.transform.localRotation.eulerAngles);
            }
            else
            {
                renderer.transform.localRotation = template.transform.localRotation;
                renderer.transform.localPosition = new Vector3(0, 0, -0.5f);
            }
            return renderer;
        }

        /// <summary>
        /// Also runs from the inspector's context menu. Sugar markers are not released here.
        /// </summary>
        [ContextMenu("ResetPredictions")]
        public void ResetPredictions()
        {
            pool.ReleaseFrom(produceIndicatorTemplate);
            pool.ReleaseFrom(moveIndicatorTemplate);
            consumeIndicatorTemplate.gameObject.SetActive(false);
        }
    }
}
