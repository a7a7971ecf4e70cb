/*
 * Pool controller for templates without content: each instance is simply reloaded or reset on its
 * own, and subclasses still supply the instance count through GetChildCount.
 */
using UnityEngine;

namespace Lorvezo.UIUtils
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class APoolControllerWoContent<TTemplate> : APoolController<TTemplate>
        where TTemplate : ATemplateWoContent
    {
        protected override void ReloadInstance(TTemplate instance)
        {
            instance.Reload();
        }

        protected override void ResetInstance(TTemplate instance)
        {
            instance.Reset();
        }
    }
}
