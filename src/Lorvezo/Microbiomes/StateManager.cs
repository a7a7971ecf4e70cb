using System;
using System.Collections;
using System.Linq;
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Events;
using UnityEngine;
using UnityEngine.Events;
using State = Lorvezo.FiniteState.FiniteState;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// Builds and runs the level: the player's turn of placing pieces from the stock, then the turn
    /// phases production, movement, consumption, cell division and death, each applied and waited
    /// for, then the goals and the next turn. After every change the next turn's outcome is
    /// predicted on a copy of the state.
    /// </summary>
    public class StateManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField, NonNull] private LevelView levelView;
        [SerializeField, NonNull] private TutorialSystem tutorialSystem;
        [SerializeField, NonNull] private SharedEvent tutorialStepCompleted;

        [Header("States")]
        [SerializeField, NonNull] private State placement;
        [SerializeField, NonNull] private State tutorial;
        [SerializeField, NonNull] private State production;
        [SerializeField, NonNull] private State movement;
        [SerializeField, NonNull] private State consumption;
        [SerializeField, NonNull] private State cellDivision;
        [SerializeField, NonNull] private State death;

        [Header("Events")]
        [SerializeField] private UnityEvent onLevelInitialized;
        [SerializeField] private UnityEvent onActiveStateChanged;

        [NonSerialized] private State playersTurnState;

        public LevelView.LevelState ActiveState { get; private set; }

        /// <summary>
        /// The stock item the player holds, if any.
        /// </summary>
        public AvailableElementDefinition.AvailableElementState AvailableElementState { get; set; }

        public bool HighlightEnabled { get; private set; }

        public void EnableHighlight(bool value) => HighlightEnabled = value;

        private void OnEnable() => tutorialStepCompleted.AddListener(OnTutorialStepCompleted);

        /// <summary>
        /// Leaves the player's turn it entered, so a level loaded again starts clean.
        /// </summary>
        private void OnDisable()
        {
            tutorialStepCompleted.RemoveListener(OnTutorialStepCompleted);
            if (playersTurnState != null)
            {
                ExitPlayersTurn();
            }
        }

        /// <summary>
        /// Builds the level state a frame later, once the scene's views have run their Start.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            ActiveState = levelView.InitialState();
            tutorialSystem.InitializeLevel();
            onLevelInitialized.Invoke();
            ActiveState.ExecuteInitializeTurnLogic();
            ActiveState.Apply();
            yield return new WaitUntil(() => ActiveState.Applied);
            Predict();
            EnterPlayersTurn();
        }

        /// <summary>
        /// Places the held stock item on the tile if the tile takes it: an element needs a tile
        /// without one, a fragment a tile with room for it.
        /// </summary>
        public bool PlaceElement(TileView tileView)
        {
            if (AvailableElementState == null || !AvailableElementState.AnyAvailable)
            {
                return false;
            }

            var tileState = ActiveState.TileStates.Single(ts => ts.TileView == tileView);
            var takesIt = AvailableElementState.Prefab switch
            {
                ElementView _ => !tileState.HasAnyElement,
                FragmentView fragmentPrefab => tileState.CanPlaceFragment(fragmentPrefab),
                _ => false
            };
            if (!takesIt)
            {
                return false;
            }

            (AvailableElementState.Prefab.SpawnInitialState(tileState, SpawnType.Placement) as FragmentView.FragmentState)?.ApplySpawn();
            AvailableElementState.PlacedOne();
            ActiveState.Apply();
            onActiveStateChanged.Invoke();
            StartCoroutine(PredictWhenApplied());
            return true;
        }

        /// <summary>
        /// Predicts once the placed piece is applied, so its views have run their Start.
        /// </summary>
        private IEnumerator PredictWhenApplied()
        {
            yield return new WaitUntil(() => ActiveState.Applied);
            Predict();
        }

        /// <summary>
        /// Ends the player's turn and runs the turn; ignored outside the player's turn.
        /// </summary>
        public void ExecuteTurn()
        {
            if (playersTurnState == null)
            {
                return;
            }

            StartCoroutine(RunTurn());
        }

        private IEnumerator RunTurn()
        {
            ExitPlayersTurn();
            yield return RunPhase(production, ActiveState.ExecuteProductionPhaseLogic);
            yield return RunPhase(movement, ActiveState.ExecuteMovementPhaseLogic);
            yield return RunPhase(consumption, ActiveState.ExecuteConsumptionPhaseLogic);
            yield return RunPhase(cellDivision, ActiveState.ExecuteCellDivisionPhaseLogic);
            yield return RunPhase(death, ActiveState.ExecuteDeathPhaseLogic);

            ActiveState.ExecuteFinalizeTurnLogic();
            foreach (var goal in ActiveState.Goals)
            {
                goal.SetCompleted(ActiveState);
            }

            ActiveState.ExecuteInitializeTurnLogic();
            ActiveState.Apply();
            yield return new WaitUntil(() => ActiveState.Applied);
            Predict();
            EnterPlayersTurn();
        }

        private IEnumerator RunPhase(State phase, Action logic)
        {
            phase.EnterState();
            logic();
            ActiveState.Apply();
            yield return new WaitUntil(() => ActiveState.Applied);
            phase.ExitState();
            onActiveStateChanged.Invoke();
        }

        /// <summary>
        /// Runs the turn's phases on a copy and hands the outcome to the views.
        /// </summary>
        private void Predict()
        {
            var predicted = new LevelView.LevelState(ActiveState);
            predicted.ExecuteProductionPhaseLogic();
            predicted.ExecuteMovementPhaseLogic();
            predicted.ExecuteConsumptionPhaseLogic();
            predicted.ExecuteCellDivisionPhaseLogic();
            predicted.ExecuteDeathPhaseLogic();
            ActiveState.Predict(predicted);
        }

        private void EnterPlayersTurn()
        {
            playersTurnState = tutorialSystem.CurrentStep != TutorialEnums.Step.None ? tutorial : placement;
            playersTurnState.EnterState();
            onActiveStateChanged.Invoke();
        }

        private void ExitPlayersTurn()
        {
            playersTurnState.ExitState();
            playersTurnState = null;
        }

        /// <summary>
        /// A completed tutorial step re-enters the player's turn on the next frame, so components
        /// gated by the step reload after whoever completed it is done.
        /// </summary>
        private void OnTutorialStepCompleted() => StartCoroutine(ReenterPlayersTurn());

        private IEnumerator ReenterPlayersTurn()
        {
            yield return null;
            if (playersTurnState == null)
            {
                yield break;
            }

            ExitPlayersTurn();
            EnterPlayersTurn();
        }
    }
}
