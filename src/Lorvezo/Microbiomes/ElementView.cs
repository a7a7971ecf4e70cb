/*
 * Links a placed element's scene object to the turn-by-turn model that drives it. ElementView is
 * the scene side: it plays spawn, newborn and rotation animations, hides or shows prediction
 * indicators whenever one of five shared toggles changes, and passes selection on to its component
 * views. Its nested ElementState is the model. It registers itself on a tile, sorts its component
 * states into phase lists, and is cloned, reproduced or predicted during a turn. Apply creates and
 * links the ElementView once, and ApplyDestruction takes it down. Applied becomes true only after
 * the view reports through OnSpawned that its spawn or rotation animation has finished.
 */
namespace Lorvezo.Microbiomes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Lorvezo.Extensions;
    using Lorvezo.Internal.NonNull;

    using UnityEngine;

    [RequireComponent(typeof(ElementInEditor))]
    public class ElementView : PlaceableObject
    {
        [Header("Settings")]
        [SerializeField]
        [NonEmpty]
        int indexAmongElements;

        [Header("References")]
        [SerializeField]
        [NonNull]
        PredictionIndicatorController                 predictionController;
        [SerializeField]
        [NonNull]
        HealthDisplay                                 healthDisplay;
        [SerializeField]
        [NonNull]
        SpriteRenderer                                reproduceIndicator;
        [SerializeField]
        [NonNull]
        ElementAnimator                               animator;
        [SerializeField]
        [NonNull]
        ElementParticles                              particles;
        [SerializeField]
        [NonNull]
        ElementAudio                                  audio;
        [SerializeField]
        [NonNull]
        SharedPlaceableObject                         sharedPlaceableForInfo;

        [Header("Indicator References")]
        [SerializeField]
        [NonNull]
        protected Primitives.Variables.SharedObservableBoolean showProductionIndicators;
        [SerializeField]
        [NonNull]
        protected Primitives.Variables.SharedObservableBoolean showMovementIndicators;
        [SerializeField]
        [NonNull]
        protected Primitives.Variables.SharedObservableBoolean showConsumptionIndicators;
        [SerializeField]
        [NonNull]
        protected Primitives.Variables.SharedObservableBoolean showCellDivisionIndicators;
        [SerializeField]
        [NonNull]
        protected Primitives.Variables.SharedObservableBoolean showDeathIndicators;

        public PredictionIndicatorController PredictionController => this.predictionController;
        public HealthDisplay HealthDisplay => healthDisplay;
        public ElementAnimator Animator => animator;
        public ElementParticles Particles => particles;
        public ElementAudio Audio => audio;

        IEnumerable<ElementComponentView> ElementComponentViews => GetComponents<ElementComponentView>();
        int IndexAmongElements => this.indexAmongElements;

        [NonSerialized]
        bool spawned;
        [NonSerialized]
        ElementState predictedState;
        [NonSerialized]
        [NonNull]
        bool activatedReproduceIndicator;
        [NonSerialized]
        bool isSelected;

        void Start()
        {
            // ShowReproduceIndicator can be called after Instantiate but before Unity runs Start.
            // The flag stops Start from hiding an indicator that has already been turned on for
            // this element.
            if (!this.activatedReproduceIndicator)
            {
                this.reproduceIndicator.gameObject.SetActive(false);
            }
        }

        void OnEnable()
        {
            // All five handlers are added here and removed in OnDisable in the same pairs. A
            // disabled view gets no toggle callbacks, and enabling it again does not subscribe a
            // handler twice.
            this.showProductionIndicators.OnChange += this.ReloadProductionIndicators;
            this.showMovementIndicators.OnChange += this.ReloadMovementIndicators;
            this.showConsumptionIndicators.OnChange += this.ReloadConsumptionIndicators;
            this.showCellDivisionIndicators.OnChange += this.ReloadCellDivisionIndicators;
            this.showDeathIndicators.OnChange += this.ReloadDeathIndicators;
        }

        void OnDisable()
        {
            this.showProductionIndicators.OnChange -= this.ReloadProductionIndicators;
            this.showMovementIndicators.OnChange -= this.ReloadMovementIndicators;
            this.showConsumptionIndicators.OnChange -= this.ReloadConsumptionIndicators;
            this.showCellDivisionIndicators.OnChange -= this.ReloadCellDivisionIndicators;
            this.showDeathIndicators.OnChange -= this.ReloadDeathIndicators;
        }

        void ResetPredictions()
        {
            // Clears the health display, the prediction controller and each component view, then
            // hides the reproduce indicator. activatedReproduceIndicator stays set, and it only
            // matters to Start.
            healthDisplay.ResetPredictions();
            this.PredictionController.ResetPredictions();
            ElementComponentViews.ForEach(cv=> cv.ResetPredictions());
            this.reproduceIndicator.gameObject.SetActive(false);
        }

        public void ShowReproduceIndicator()
        {
            this.reproduceIndicator.gameObject.SetActive(true);
            activatedReproduceIndicator = true;
        }

        /// <summary>
        /// True when at least one of the five shared toggles is on. Each Reload handler below uses
        /// it to decide whether to clear indicators that are already drawn.
        /// </summary>
        bool AnyPredictionsShown => this.showProductionIndicators.Value
                                 || this.showMovementIndicators.Value
                                 || this.showConsumptionIndicators.Value
                                 || this.showCellDivisionIndicators.Value
                                 || this.showDeathIndicators.Value;

        /// <summary>
        /// The five Reload handlers share one pattern. When a toggle turns on and any toggle reads
        /// as on, all indicators are cleared, then only this kind is redrawn on every component
        /// view. When a toggle turns off, everything is cleared only if no toggle reads as on
        /// anymore.
        /// </summary>
        void ReloadProductionIndicators(bool value)
        {
            if (value)
            {
                if (AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }

                ElementComponentViews.ForEach(cv => cv.ShowProductionIndicators());
            }
            else
            {
                if (!AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }
            }
        }

        void ReloadMovementIndicators(bool value)
        {
            if (value)
            {
                if (AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }

                ElementComponentViews.ForEach(cv => cv.ShowMovementIndicators());
            }
            else
            {
                if (!AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }
            }
        }

        void ReloadConsumptionIndicators(bool value)
        {
            if (value)
            {
                if (AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }

                ElementComponentViews.ForEach(cv => cv.ShowConsumptionIndicators());
            }
            else
            {
                if (!AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }
            }
        }

        void ReloadCellDivisionIndicators(bool value)
        {
            if (value)
            {
                if (AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }

                ElementComponentViews.ForEach(cv => cv.ShowCellDivisionIndicators());
            }
            else
            {
                if (!AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }
            }
        }

        void ReloadDeathIndicators(bool value)
        {
            if (value)
            {
                if (AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }

                ElementComponentViews.ForEach(cv=> cv.ShowDeathIndicators());
            }
            else
            {
                if (!AnyPredictionsShown)
                {
                    this.ResetPredictions();
                }
            }
        }

        /// <summary>
        /// The spawned ElementState is returned as object. Its component states come from the
        /// prefab this object points to, not from this instance.
        /// </summary>
        public override object SpawnInitialState(TileView.TileState tileState, SpawnType spawnType) =>
            ElementState.SpawnFromPrefab((ElementView)this.PrefabForInitialState, tileState, spawnType);

        void AnimateDropped()
        {
            // OnSpawned runs as the completion callback, so spawned stays false, and the state is
            // not Applied, until the drop animation finishes.
            this.animator.Animate(ElementAnimator.AnimatorTrigger.DroppedTrigger, OnSpawned);
        }

        public void AnimateNewborn(NeighbourDirection.Direction from, bool diagonal)
        {
            // Facing is set before the trigger fires, so the newborn animation plays turned toward
            // the parent's direction. The diagonal flag only chooses which of the two newborn
            // triggers is used.
            this.animator.SetFacing(from);
            this.animator.Animate(!diagonal
                                      ? ElementAnimator.AnimatorTrigger.NewbornTrigger
                                      : ElementAnimator.AnimatorTrigger.NewbornDiagonalTrigger, OnSpawned);
        }

        void AnimateIdle()
        {
            // Sets the idle trigger straight on the Unity Animator and marks the view spawned at
            // once, with no completion callback to wait for.
            animator.Animator.SetTrigger(ElementAnimator.AnimatorTrigger.IdleTrigger.Trigger);
            this.OnSpawned();
        }

        void OnSpawned()
        {
            // The only place spawned becomes true. It is reached through AnimateIdle directly, or
            // as the callback of the drop, newborn and rotation animations.
            spawned = true;
        }

        void PredictState(ElementState value)
        {
            // While selected, the old predicted state's component views are told they are
            // deselected before the field is swapped. The new state's views are selected again at
            // the end, so selection visuals follow the new state.
            if (isSelected)
            {
                predictedState?.ComponentStates?.ForEach(cs => cs.GetComponentView().Deselected(this));
            }

            this.predictedState = value;

            // The health display icons follow the predicted state. IsOutOfOrder and HasNoLight are
            // each true if at least one matching component logic reports the condition.
            if (this.predictedState.IsOutOfOrder)
            {
                this.HealthDisplay.ShowOutOfOrderIcon();
            }
            else
            {
                this.HealthDisplay.HideOutOfOrderIcon();
            }

            if (this.predictedState.HasNoLight)
            {
                this.HealthDisplay.ShowNoLightIcon();
            }
            else
            {
                this.HealthDisplay.HideNoLightIcon();
            }

            // Uses the TargetActionDir of the first component state that has one. Component states
            // with no target direction do not affect facing.
            NeighbourDirection.Direction? rotationDirection = predictedState?.ComponentStates.FirstOrDefault(cs => cs.TargetActionDir != null)?.TargetActionDir;
            if (rotationDirection.HasValue)
            {
                var animatorFacing = this.animator.Facing;
                if (rotationDirection != animatorFacing)
                {
                    // spawned is cleared before the rotation begins, so ElementState.Applied stays
                    // false until RotateUntil calls OnSpawned when the rotation ends.
                    this.spawned = false;
                    this.animator.RotateUntil(rotationDirection.Value, this.OnSpawned);
                }
            }

            if (isSelected)
            {
                this.predictedState?.ComponentStates?.ForEach(cs => cs.GetComponentView().Selected(this, cs));
            }
        }

        public void Selected()
        {
            this.isSelected = true;
            if (isSelected)
            {
                // Each component view is selected with its own component state. A component state
                // without a view is logged with the element's transform path instead of being
                // called.
                predictedState?.ComponentStates?.ForEach(cs =>
                                                         {
                                                             if (cs.GetComponentView() != null)
                                                             {
                                                                 cs.GetComponentView().Selected(this, cs);
                                                             }
                                                             else
                                                             {
                                                                 Debug.LogError($"Selected {nameof(ElementView)}, and {nameof(predictedState)}?.{nameof(predictedState.ComponentStates)} is not null, but cs.{nameof(cs.GetComponentView)}() is null on {transform.GetPath()} for Component {cs.GetType()}.");
                                                             }
                                                         });
            }

            // The shared value points to the element whose information should be shown, and it is
            // replaced on each selection.
            sharedPlaceableForInfo.Value = this;
        }

        public void Deselected()
        {
            this.isSelected = false;
            // Cleared only if the shared value still points to this element, so a different
            // element that was selected later keeps its information shown.
            if (sharedPlaceableForInfo.Value == this)
            {
                sharedPlaceableForInfo.Value = null;
            }

            this.predictedState?.ComponentStates?.ForEach(cs => cs.GetComponentView().Deselected(this));
        }

        /// <summary>
        /// The model of one element on one tile. Component states are added once, through
        /// SpawnFromPrefab, Clone or Reproduce, and at that point they are sorted into phase lists.
        /// The Execute methods then run those lists in ascending component index order.
        /// </summary>
        public class ElementState
        {
            readonly List<ElementComponentView.AbstractElementComponentState>             componentStates                = new List<ElementComponentView.AbstractElementComponentState>();
            /// <summary>
            /// Each phase list is keyed by the component's index among components. SortedList.Add
            /// throws when a key is already present, so two components with the same index that
            /// share a phase interface cannot both join that phase.
            /// </summary>
            readonly SortedList<int, IInitializeTurnLogic>                    initializeTurnLogics           = new SortedList<int, IInitializeTurnLogic>();
            readonly SortedList<int, IProductionPhaseLogic>                   productionPhaseLogics          = new SortedList<int, IProductionPhaseLogic>();
            readonly SortedList<int, IMovementPhaseLogic>                     movementPhaseLogics            = new SortedList<int, IMovementPhaseLogic>();
            readonly SortedList<int, IConsumptionPhaseLogic>                  consumptionPhaseLogics         = new SortedList<int, IConsumptionPhaseLogic>();
            readonly SortedList<int, ICellDivisionPhaseLogic>                 cellDivisionPhaseLogics        = new SortedList<int, ICellDivisionPhaseLogic>();
            readonly SortedList<int, IDeathPhaseLogic>                        deathPhaseLogics               = new SortedList<int, IDeathPhaseLogic>();
            readonly SortedList<int, IFinalizeTurnLogic>                      finalizeTurnLogics             = new SortedList<int, IFinalizeTurnLogic>();
            readonly List<IConsumer>									      consumers                      = new List<IConsumer>();
            readonly List<IOutOfOrder>                                        outOfOrderLogics               = new List<IOutOfOrder>();
            readonly List<INoLight>                                           noLightLogics                  = new List<INoLight>();

            private IEnumerable<IInitializeTurnLogic>   InitializeTurnLogics      => initializeTurnLogics.Values;
            public IEnumerable<IProductionPhaseLogic>  ProductionPhaseLogics      => productionPhaseLogics.Values;
            public IEnumerable<IMovementPhaseLogic>    MovementPhaseLogics        => movementPhaseLogics.Values;
            public IEnumerable<IConsumptionPhaseLogic> ConsumptionPhaseLogics     => consumptionPhaseLogics.Values;
            public IEnumerable<ICellDivisionPhaseLogic> CellDivisionPhaseLogics    => cellDivisionPhaseLogics.Values;
            public IEnumerable<IDeathPhaseLogic>       DeathPhaseLogics           => deathPhaseLogics.Values;
            private IEnumerable<IFinalizeTurnLogic>     FinalizeTurnLogics         => finalizeTurnLogics.Values;
            /// <summary>
            /// A shared counter that each new spawn increments before it is read. The first element
            /// gets Int32.MinValue + 1 and the next gets Int32.MinValue + 2. Clones keep their
            /// source's index.
            /// </summary>
            static int _spawnIndex = Int32.MinValue;
            public IReadOnlyList<ElementComponentView.AbstractElementComponentState> ComponentStates => componentStates;
            public readonly int         SpawnIndex;
            readonly SpawnType         spawnType;
            /// <summary>
            /// None means alive. Destroy sets another value, and that is all IsDestroyed checks.
            /// </summary>
            private DestructionType    DestructionType { get; set; }
            public bool                IsDestroyed => DestructionType != DestructionType.None;
            public TileView.TileState  TileState   { get; set; }
            public ElementView		   ElementView { get; private set; }
            public ElementView         ElementPrefab {get;}
            public bool                HasEaten  => this.consumers.Any(fragmentConsumer => fragmentConsumer.GetHasEaten());
            public bool                CanConsume => this.consumers.Any();
            public bool                IsOutOfOrder => this.outOfOrderLogics.Any(logic => logic.IsOutOfOrder());
            public bool                HasNoLight => this.noLightLogics.Any(logic => !logic.HasLight());
            public IEnumerable<FragmentView.FragmentState> EatenFragmentStates => this.consumers.SelectMany(consumer => consumer.GetEatenFragmentStates()).Where(fs=>fs != null);
            public IEnumerable<ElementView.ElementState>   EatenElementStates => this.consumers.SelectMany(consumer => consumer.GetEatenElementStates()).Where(es=>es != null);

            public int      IndexAmongElements => this.ElementPrefab.IndexAmongElements;
            public string   Name => this.ElementPrefab.Name;
            public Sprite   Icon => this.ElementPrefab.Icon;

            /// <summary>
            /// True in two cases. In the first, a live view exists, has finished spawning and every
            /// component state reports Applied. In the second, the state is destroyed and its view
            /// has already been removed. A view that is still rotating, with spawned false, makes
            /// this false.
            /// </summary>
            public bool     Applied => ((this.ElementView != null)
                                     && this.ElementView.spawned
                                     && this.componentStates.All(cs => cs.Applied))
                                    || (IsDestroyed && (this.ElementView == null));

            private ElementState(ElementView elementPrefab, TileView.TileState tileState, SpawnType spawnType)
            {
                this.ElementPrefab = elementPrefab;
                this.TileState = tileState;

                // If the tile holds only destroyed elements, the existing state is handed to
                // LevelState.AddOrphan before the tile slot is overwritten below.
                if (tileState.HasAnyElement)
                {
                    if (!tileState.HasNotDestroyedElement)
                    {
                        tileState.LevelState.AddOrphan(tileState.AnyElementState);
                    }
                }

                if (tileState.HasAnyElement)
                {
                    Debug.LogError($"{nameof(ElementState)} is about to set {nameof(tileState)}.ElementState, but it is not null or destroyed!");
                }

                // Registration takes place in the constructor, so building an ElementState always
                // claims the tile slot, replacing whatever it held before.
                tileState.AnyElementState = this;
                _spawnIndex++;
                SpawnIndex = _spawnIndex;
                this.spawnType = spawnType;
            }
            /// <summary>
            /// Used only by Clone. It reuses a given spawn index without advancing the shared
            /// counter, and it does not hand an existing element to AddOrphan.
            /// </summary>
            private ElementState(ElementView elementPrefab, TileView.TileState tileState, int spawnIndex, SpawnType spawnType)
            {
                this.ElementPrefab = elementPrefab;
                this.TileState = tileState;

                if (tileState.HasAnyElement)
                {
                    Debug.LogError($"{nameof(ElementState)} is about to set {nameof(tileState)}.ElementState, but it is not null!");
                }

                tileState.AnyElementState = this;

                SpawnIndex = spawnIndex;
                this.spawnType = spawnType;
            }

            /// <summary>
            /// The clone claims the given tile, keeps SpawnIndex and spawn type, and points at the
            /// same ElementView, so Apply on it will not create a second view. Each component state
            /// is cloned and registered again.
            /// </summary>
            public ElementState Clone(TileView.TileState tileState)
            {
                var res = new ElementState(ElementPrefab, tileState, this.SpawnIndex, this.spawnType);
                res.ElementView = this.ElementView;
                componentStates.ForEach(componentState=>res.AddComponent(componentState.Clone()));
                return res;
            }

            /// <summary>
            /// The offspring gets a fresh spawn index, SpawnType.Reproduction and reproduced
            /// component states. It has no ElementView yet, so its first Apply creates one.
            /// </summary>
            public ElementState Reproduce(TileView.TileState tileState)
            {
                var res = new ElementState(ElementPrefab, tileState, SpawnType.Reproduction);
                componentStates.ForEach(componentState=>res.AddComponent(componentState.Reproduce()));
                return res;
            }

            /// <summary>
            /// One component state can join several phase lists. Consumers, out-of-order logics and
            /// no-light logics are plain lists kept in insertion order, and their properties above
            /// only ask whether any of them reports the condition.
            /// </summary>
            private void AddComponent(ElementComponentView.AbstractElementComponentState componentState)
            {
                componentStates.Add(componentState);
                int indexAmongComponents = componentState.GetIndexAmongComponents();

                if (componentState is IInitializeTurnLogic initializeTurnLogic)
                {
                    initializeTurnLogics.Add(indexAmongComponents, initializeTurnLogic);
                }

                if (componentState is IProductionPhaseLogic productionPhaseLogic)
                {
                    productionPhaseLogics.Add(indexAmongComponents, productionPhaseLogic);
                }
                
                if (componentState is IMovementPhaseLogic movementPhaseLogic)
                {
                    movementPhaseLogics.Add(indexAmongComponents, movementPhaseLogic);
                }

                if (componentState is IConsumptionPhaseLogic consumptionPhaseLogic)
                {
                    consumptionPhaseLogics.Add(indexAmongComponents, consumptionPhaseLogic);
                }

                if (componentState is ICellDivisionPhaseLogic cellDivisionPhaseLogic)
                {
                    cellDivisionPhaseLogics.Add(indexAmongComponents, cellDivisionPhaseLogic);
                }

                if (componentState is IDeathPhaseLogic deathPhaseLogic)
                {
                    deathPhaseLogics.Add(indexAmongComponents, deathPhaseLogic);
                }

                if (componentState is IFinalizeTurnLogic finalizeTurnLogic)
                {
                    finalizeTurnLogics.Add(indexAmongComponents, finalizeTurnLogic);
                }

                if (componentState is IConsumer consumerLogic)
                {
                    consumers.Add(consumerLogic);
                }

                if (componentState is IOutOfOrder outOfOrderLogic)
                {
                    outOfOrderLogics.Add(outOfOrderLogic);
                }

                if (componentState is INoLight noLightLogic)
                {
                    noLightLogics.Add(noLightLogic);
                }
            }

            public static ElementState SpawnFromPrefab(ElementView elementPrefab, TileView.TileState tileState, SpawnType spawnType)
            {
                var stateElement = new ElementState(elementPrefab, tileState, spawnType);
                // Each component view on the prefab gives its initial state, in the order
                // GetComponents returns them.
                elementPrefab.ElementComponentViews.Select(ec => ec.InitialState()).ForEach(state => stateElement.AddComponent(state));
                return stateElement;
            }

            public void Apply()
            {
                // The view is created only once, and never for a state that is already destroyed.
                // Later calls skip straight to applying the component states.
                if ((this.ElementView == null)
                 && !IsDestroyed)
                {
                    this.ElementView = UnityEngine.Object.Instantiate(this.ElementPrefab, Vector3.zero, this.ElementPrefab.transform.rotation);
                    // With worldPositionStays false, the zero position and prefab rotation become
                    // local values, so the element sits at the tile's origin.
                    this.ElementView.transform.SetParent(this.TileState.TileView.transform, false);
                    this.ElementView.gameObject.SetActive(true);
                    // Each component state is linked to the one view component with the same key.
                    // Single throws if no view or more than one view has that key.
                    this.componentStates.ForEach(cs=>cs.SetElementComponentView(this.ElementView.ElementComponentViews.Single(cv=>cv.GetComponentKey()==cs.GetComponentKey())));

                    // DesignTime goes to idle and counts as spawned immediately, and Placement
                    // plays the drop animation. Any other type only resets the idle trigger, and
                    // spawned is then left to AnimateNewborn or a rotation to set.
                    switch (spawnType)
                    {
                        case SpawnType.DesignTime:
                            this.ElementView.AnimateIdle();
                            break;
                        case SpawnType.Placement:
                            this.ElementView.AnimateDropped();
                            break;
                        default:
                            this.ElementView.Animator.Animator.ResetTrigger(ElementAnimator.AnimatorTrigger.IdleTrigger.Trigger);
                            break;
                    }
                }

                // Runs on every Apply, whether or not the view was just created.
                this.componentStates.ForEach(cs => cs.Apply(this));
            }

            public void Predict(ElementState predictedState)
            {
                // Component states predict first, then the view updates icons, facing and
                // selection. The view must already exist, because ElementView is dereferenced
                // without a check.
                this.componentStates.ForEach(cs => cs.Predict(predictedState));
                this.ElementView.PredictState(predictedState);
            }

            public void Destroy(DestructionType type)
            {
                // Only records how the element ended. The scene object stays until
                // ApplyDestruction runs.
                this.DestructionType = type;
            }

            public void ApplyDestruction()
            {
                // A state destroyed without an earlier Destroy call is recorded as
                // OutsideGameLogic, so IsDestroyed is true from this point on.
                if (!IsDestroyed)
                {
                    Destroy(DestructionType.OutsideGameLogic);
                }

                if (TileState == null)
                {
                    if (this.ElementView != null)
                    {
                        Debug.LogError($"{nameof(ApplyDestruction)} on {nameof(ElementState)} of type {ElementPrefab.name}, but {nameof(TileState)} is already null on {this.ElementView.transform.GetPath()}.");
                    }
                    else
                    {
                        Debug.LogError($"{nameof(ApplyDestruction)} on {nameof(ElementState)} of type {ElementPrefab.name}, but {nameof(TileState)} and {nameof(ElementView)} are already null.");
                    }
                }
                
                if (this.ElementView != null)
                {
                    // Unity destroys the GameObject at the end of the frame. Setting the reference
                    // to null right away is what makes the destroyed branch of Applied true.
                    UnityEngine.Object.Destroy(this.ElementView.gameObject);
                    this.ElementView = null;
                }

                // The tile slot is cleared only while it still holds this state, not a newer one.
                if (TileState != null && TileState.AnyElementState == this)
                {
                    TileState.AnyElementState = null;
                }
            }

            public void ExecuteInitializeTurnLogic()
            {
                // Each Execute method runs its phase's logics in ascending component index order
                // and passes this state in. Only the finalize logic takes no argument.
                this.InitializeTurnLogics.ForEach(logic => logic.ExecuteInitializeTurnLogic(this));
            }
            public void ExecuteProductionPhaseLogic()
            {
                this.ProductionPhaseLogics.ForEach(logic => logic.ExecuteProductionPhaseLogic(this));
            }
            public void ExecuteMovementPhaseLogic()
            {
                this.MovementPhaseLogics.ForEach(logic => logic.ExecuteMovementPhaseLogic(this));
            }

            public void ExecuteConsumptionPhaseLogic()
            {
                this.ConsumptionPhaseLogics.ForEach(logic => logic.ExecuteConsumptionPhaseLogic(this));
            }

            public void ExecuteCellDivisionPhaseLogic()
            {
                this.CellDivisionPhaseLogics.ForEach(logic => logic.ExecuteCellDivisionPhaseLogic(this));
            }
            public void ExecuteDeathPhaseLogic()
            {
                this.DeathPhaseLogics.ForEach(logic => logic.ExecuteDeathPhaseLogic(this));
            }
            public void ExecuteFinalizeTurnLogic()
            {
                this.FinalizeTurnLogics.ForEach(logic => logic.ExecuteFinalizeTurnLogic());
            }
        }

    }
}
