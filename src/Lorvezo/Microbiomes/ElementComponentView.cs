/*
 * Base for views that each show one component of an element, paired with state objects that hold
 * that component's data. A state keeps the prefab it came from and, once SetElementComponentView
 * is called, the live view. Apply pushes the element state into that view once, and does so again
 * only after a subclass asks for it. Predict hands the view a predicted element state together
 * with the matching component state. The view counts applications in progress and reports itself
 * applied when that count is zero.
 */
using System;
using System.Linq;

using UnityEngine;

using Lorvezo.Internal.NonNull;
using Lorvezo.Extensions;

namespace Lorvezo.Microbiomes
{
    public abstract class ElementComponentView : MonoBehaviour
    {
        #region Component State
        public abstract class AbstractElementComponentState
        {
            /// <summary>
            /// False while no view is attached.
            /// </summary>
            public bool Applied { get => GetComponentView() != null && GetComponentView().isApplied; }
            public NeighbourDirection.Direction? TargetActionDir { get; protected set; } = null;

            public abstract ElementComponentView? GetComponentView();
            public abstract int GetIndexAmongComponents();
            public abstract AbstractElementComponentState Clone();
            public abstract AbstractElementComponentState Reproduce();
            public abstract void SetElementComponentView(ElementComponentView view);
            public abstract String GetComponentKey();
            public abstract void Apply(ElementView.ElementState elementState);
            public abstract void Predict(ElementView.ElementState predictedState);
        }

        public abstract class ElementComponentState<TView> : AbstractElementComponentState where TView : ElementComponentView
        {
            private readonly TView componentPrefab;
            private TView? componentView = null;
            protected TView ComponentPrefab => componentPrefab;
            protected TView? ComponentView => componentView;
            public override ElementComponentView? GetComponentView() => componentView;
            /// <summary>
            /// Cleared by Apply and set again only by SetRequiresApplication, so repeated Apply
            /// calls in between do nothing.
            /// </summary>
            private bool requiresApplication = true;

            protected ElementComponentState(TView componentPrefab)
            {
                this.componentPrefab = componentPrefab;
            }

            /// <summary>
            /// The copy shares the source's view instance; requiresApplication is not copied and
            /// starts at true, so the first Apply on a copy reaches the view.
            /// </summary>
            protected ElementComponentState(ElementComponentState<TView> componentState)
            {
                this.componentPrefab = componentState.componentPrefab;
                this.componentView = componentState.componentView;
            }

            /// <summary>
            /// Both read from the prefab, so they work before a view is attached.
            /// </summary>
            public override int GetIndexAmongComponents() => componentPrefab.indexAmongComponents;
            public override String GetComponentKey() => componentPrefab.GetComponentKey();
            /// <summary>
            /// The view must be a TView, or the cast throws.
            /// </summary>
            public override void SetElementComponentView(ElementComponentView view) => this.componentView = (TView)view;

            public override void Apply(ElementView.ElementState elementState)
            {
                if (requiresApplication)
                {
                    // Requires an attached view. The counter goes from 0 to 1 and back to 0 around
                    // ApplyState, so Applied reads false only while ApplyState runs.
                    componentView.RequireApplication();
                    componentView.ApplyState(elementState, this);
                    componentView.SetApplied();
                    requiresApplication = false;
                }
            }

            protected void SetRequiresApplication() => requiresApplication = true;

            public override void Predict(ElementView.ElementState predictedState)
            {
                // Finds the single component state in the prediction that refers to this same
                // view; Single throws if there are none or several.
                componentView.PredictState(predictedState, predictedState.ComponentStates.Single(predictedComponentState => GetComponentView() == predictedComponentState.GetComponentView()));
            }
        }
        #endregion

        [NonSerialized]
        protected ElementView.ElementState predictedElementState;
        [NonSerialized]
        protected AbstractElementComponentState predictedComponentState;

        [SerializeField, NonEmpty]
        private int indexAmongComponents;
        [NonSerialized]
        private int applied = 0;
        public abstract AbstractElementComponentState InitialState();
        public abstract String GetComponentKey();
        private bool isApplied => applied == 0;
        protected virtual void PredictState(ElementView.ElementState newPredictedElementState, AbstractElementComponentState newPredictedComponentState)
        {
            predictedElementState = newPredictedElementState;
            predictedComponentState = newPredictedComponentState;
        }
        protected abstract void ApplyState(ElementView.ElementState elementState, AbstractElementComponentState componentState);
        protected void RequireApplication()
        {
            ++applied;
        }
        protected void SetApplied()
        {
            // When the counter is already zero this warns and still decrements, to -1.
            if (isApplied) Debug.LogWarning($"SetApplied called on {transform.GetPath()}, but applied is already true.");
            --applied;
        }

        /// <summary>
        /// These hooks do nothing by default; subclasses override the ones they need.
        /// </summary>
        public virtual void Selected(ElementView elementView, AbstractElementComponentState predictedComponentState) { }
        public virtual void Deselected(ElementView elementView) { }
        public virtual void ShowProductionIndicators() { }
        public virtual void ShowMovementIndicators() { }
        public virtual void ShowConsumptionIndicators() { }
        public virtual void ShowCellDivisionIndicators() { }
        public virtual void ShowDeathIndicators() { }
        public virtual void ResetPredictions() { }
    }
}
