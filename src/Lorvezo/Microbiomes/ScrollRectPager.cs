/*
 * Pages a UI content rect sideways by one viewport width per call and clamps it so it never moves
 * past either end.
 */
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class ScrollRectPager : MonoBehaviour
    {
        [SerializeField] [NonNull] private RectTransform viewport;
        [SerializeField] [NonNull] private RectTransform content;

        [ContextMenu("Previous")]
        public void Previous()
        {
            float viewportWidth = viewport.rect.width;
            Vector3 originalContentlocalPos = content.localPosition;
            // Valid x runs from -(content width - viewport width) up to 0. Example: with a 400
            // wide viewport and 1200 wide content the range is [-800, 0]. Next from 0 goes to
            // -400, then -800, and stays at -800, while Previous returns toward 0.
            float contentLocalPosX = Mathf.Clamp(originalContentlocalPos.x + viewportWidth, -content.rect.width + viewportWidth, 0);
            content.localPosition = new Vector3(contentLocalPosX, originalContentlocalPos.y, originalContentlocalPos.z);
        }

        [ContextMenu("Next")]
        public void Next()
        {
            float viewportWidth = viewport.rect.width;
            Vector3 originalContentlocalPos = content.localPosition;
            float contentLocalPosX = Mathf.Clamp(originalContentlocalPos.x - viewportWidth, -content.rect.width + viewportWidth, 0);
            content.localPosition = new Vector3(contentLocalPosX, originalContentlocalPos.y, originalContentlocalPos.z);
        }
    }
}
