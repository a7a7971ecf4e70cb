/*
 * Pool controller whose instance count and data come from GetContent. GetChildCount snapshots the
 * content into an array. ReloadInstance hands out its items in order through a running index that
 * OnReload sets back to 0, so for three items the three instances get items 0, 1 and 2.
 * ResetInstance clears each instance's content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class APoolControllerWContent<TTemplate, TContent> : APoolController<TTemplate>
        where TTemplate : ATemplateWContent<TContent>
    {
        [NonSerialized] TContent[] contents;
        [NonSerialized] int index;

        protected abstract IEnumerable<TContent> GetContent();

        protected void Awake()
        {
            OnReload += () => index = 0;

            base.Awake();
        }

        protected override void ReloadInstance(TTemplate instance)
        {
            if (index >= contents.Length)
                Debug.LogError("Reloaded more instances than content available.");

            instance.Reload(contents[index]);
            index++;
        }

        protected override void ResetInstance(TTemplate instance)
        {
            instance.ClearContent();
        }

        protected override int GetChildCount()
        {
            contents = GetContent().ToArray();
            return contents.Length;
        }
    }
}
