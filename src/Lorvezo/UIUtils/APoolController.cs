/*
 * Base for a UI list that fills a container with pooled copies of one template. Reload raises
 * OnReload and runs Reset. It then asks the subclass for a count and pops that many instances,
 * activating, reparenting and initialising each through ReloadInstance before raising
 * OnNewInstance. Reset passes every instance the pool returns for the template to ResetInstance
 * and OnReleaseInstance, then releases them all. The pool is built in Awake, so Reload and Reset
 * need Awake to have run.
 */
using System;
using System.Collections.ObjectModel;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.MemoryManagement;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public abstract class APoolController<TTemplate> : AReloadable
        where TTemplate : ATemplate
    {
        [SerializeField, NonNull] TTemplate template;
        [SerializeField, NonNull] RectTransform container;

        [NonSerialized] HashedPool<TTemplate> pool;

        protected ReadOnlyCollection<TTemplate> Iter => pool.Iter(template);
        protected RectTransform Container => container;

        protected event Action OnReload;
        protected event Action OnReloadCompleted;
        protected event Action OnReset;
        protected event Action OnResetCompleted;
        protected event Action<TTemplate> OnNewInstance;
        protected event Action<TTemplate> OnReleaseInstance;

        protected abstract void ReloadInstance(TTemplate instance);

        protected abstract void ResetInstance(TTemplate instance);

        protected abstract int GetChildCount();

        protected void Awake()
        {
            pool = new HashedPool<TTemplate>(container);
        }

        protected void Start()
        {
            // Hides the template object itself. Instances popped in Reload are activated one by
            // one.
            template.gameObject.SetActive(false);
        }

        /// <summary>
        /// Event order for one call is OnReload, OnReset, OnReleaseInstance per old instance,
        /// OnResetCompleted, OnNewInstance per new instance, then OnReloadCompleted.
        /// </summary>
        public override void Reload()
        {
            OnReload?.Invoke();

            Reset();

            // Populate the pool.
            var count = GetChildCount();
            for (var i = 0; i < count; i++)
            {
                var instance = pool.Pop(template);
                instance.gameObject.SetActive(true);

                // Put into temporary parent and then back.
                // This fixes a bug with accumulating size of layout groups.
                instance.transform.SetParent(transform.parent);
                instance.transform.SetParent(container);

                ReloadInstance(instance);
                OnNewInstance?.Invoke(instance);
            }

            OnReloadCompleted?.Invoke();
        }

        public override void Reset()
        {
            OnReset?.Invoke();

            pool.Iter(template)
                .ForEach(ReleaseInstance);

            void ReleaseInstance(TTemplate instance)
            {
                ResetInstance(instance);
                OnReleaseInstance?.Invoke(instance);
            }

            // Clear pool.
            pool.ReleaseAll();

            OnResetCompleted?.Invoke();
        }
    }
}
