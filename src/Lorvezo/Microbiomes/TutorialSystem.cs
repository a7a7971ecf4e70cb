/*
 * Tracks which tutorial and step run on the current level and persists which tutorials are done.
 * Each tutorial level maps to a fixed chain of tutorials, each with its own steps. InitializeLevel
 * picks where in that chain to resume from the saved completions. CompletedStep then advances step
 * by step, saving each finished tutorial and raising an event. The shared isTutorialCompleted flag
 * is refreshed after every change and whenever persistence data is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Microbiomes;
using Lorvezo.Persistence;
using Lorvezo.Primitives.Events;
using Lorvezo.Primitives.Variables;
using Lorvezo.ScriptableObjects;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [CreateAssetMenu(menuName = "Lorvezo/Microbiomes/Systems/TutorialSystem", fileName = "TutorialSystem")]
    public class TutorialSystem : PersistenceInformationContainer<TutorialSystemPI>
    {
        /// <summary>
        /// None means no tutorial is running, which also sets isTutorialCompleted to true.
        /// </summary>
        private TutorialEnums.Tutorial CurrentTutorial { get; set; } = TutorialEnums.Tutorial.None;
        public TutorialEnums.Step CurrentStep { get; private set; } = TutorialEnums.Step.None;

        public bool IsTutorialLevel => GetTutorialChain(levelsSystem.CurrentLevel) != null;

        [ContextMenu(nameof(ResetCurrentTutorial))]
        public void ResetCurrentTutorial()
        {
            CurrentStep = TutorialEnums.Step.None;
            CurrentTutorial = TutorialEnums.Tutorial.None;
            var tutorialChain = GetTutorialChain(levelsSystem.CurrentLevel);
            if (tutorialChain != null)
            {
                tutorialChain.ForEach(kv => { PersistenceInformation.RemoveCompletedTutorial(kv.Key); });
                SavePersistenceInformation();
            }

            SetOutputVariables();
        }

        [ContextMenu(nameof(CompletedStep))]
        public void CompletedStep()
        {
            // With no running tutorial, only the output is refreshed and no event fires.
            if (CurrentTutorial == TutorialEnums.Tutorial.None || CurrentStep == TutorialEnums.Step.None)
            {
                SetOutputVariables();
                return;
            }

            Debug.Log($"Completed tutorial step {CurrentStep} in tutorial {CurrentTutorial}.");
            // Example: on a tutorial's last step, Next yields None, so the tutorial is saved as
            // done and the next tutorial starts at its first step.
            CurrentStep = TutorialEnums.Next(CurrentStep);
            if (CurrentStep == TutorialEnums.Step.None)
            {
                PersistenceInformation.AddCompletedTutorial(CurrentTutorial);
                SavePersistenceInformation();
                // If no tutorial follows, CurrentStep stays None and the output flag turns true.
                CurrentTutorial = TutorialEnums.Next(CurrentTutorial);
                if (CurrentTutorial != TutorialEnums.Tutorial.None)
                {
                    CurrentStep = TutorialEnums.First(CurrentTutorial);
                }
            }

            Debug.Log($"Entering tutorial step {CurrentStep} in tutorial {CurrentTutorial}.");
            // Raised after every real step, including the one that finishes the last tutorial.
            tutorialStepCompleted.Invoke();
            SetOutputVariables();
        }

        /// <summary>
        /// Levels are matched in this fixed order and the first match wins; any other level gets
        /// null and counts as a non-tutorial level.
        /// </summary>
        private IReadOnlyList<KeyValuePair<TutorialEnums.Tutorial, System.Collections.Generic.List<TutorialEnums.Step>>> GetTutorialChain(LevelDefinition levelDefinition)
        {
            if (levelDefinition == tutorial1Level)
            {
                return TutorialEnums.TutorialChain1;
            }
            if (levelDefinition == tutorialCameraLevel)
            {
                return TutorialEnums.TutorialChainCamera;
            }
            if (levelDefinition == tutorialWoOxygen1Level)
            {
                return TutorialEnums.TutorialChainWoOxygen1;
            }
            if (levelDefinition == tutorialWoOxygen2Level)
            {
                return TutorialEnums.TutorialChainWoOxygen2;
            }
            if (levelDefinition == tutorialSplitterLevel)
            {
                return TutorialEnums.TutorialChainSplitter;
            }
            if (levelDefinition == tutorialFoodieLevel)
            {
                return TutorialEnums.TutorialChainFoodie;
            }
            if (levelDefinition == tutorialBreatherLevel)
            {
                return TutorialEnums.TutorialChainBreather;
            }
            if (levelDefinition == tutorialPlantyLevel)
            {
                return TutorialEnums.TutorialChainPlanty;
            }
            if (levelDefinition == tutorialExtremoLevel)
            {
                return TutorialEnums.TutorialChainExtremo;
            }
            if (levelDefinition == tutorialPhageLevel)
            {
                return TutorialEnums.TutorialChainPhage;
            }
            if (levelDefinition == tutorialGoalMoreLevel)
            {
                return TutorialEnums.TutorialChainGoalMore;
            }
            if (levelDefinition == tutorialGoalOnlyLevel)
            {
                return TutorialEnums.TutorialChainGoalOnly;
            }
            if (levelDefinition == tutorialGoalTargetLevel)
            {
                return TutorialEnums.TutorialChainGoalTarget;
            }
            return null;
        }
        
        [ContextMenu(nameof(InitializeLevel))]
        public void InitializeLevel()
        {
            var tutorialChain = GetTutorialChain(levelsSystem.CurrentLevel);
            CurrentTutorial = TutorialEnums.Tutorial.None;
            if (tutorialChain != null)
            {
                // Picks the last completed tutorial in chain order, not in the order it was
                // completed; with none completed the default pair's Key is used.
                CurrentTutorial = tutorialChain
                    .LastOrDefault(t => PersistenceInformation.CompletedTutorials.Contains(t.Key))
                    .Key;
                // Chain 1 always restarts from its first tutorial, whatever was saved.
                if (CurrentTutorial == TutorialEnums.Tutorial.None || tutorialChain == TutorialEnums.TutorialChain1)
                {
                    CurrentTutorial = tutorialChain.First().Key;
                }
                else
                {
                    // Example: chain A, B, C with A and B saved resumes at Next(B).
                    CurrentTutorial = TutorialEnums.Next(CurrentTutorial);
                }
            }

            // On a non-tutorial level no tutorial runs, whatever an earlier level left unfinished.
            if (CurrentTutorial != TutorialEnums.Tutorial.None)
            {
                CurrentStep = TutorialEnums.First(CurrentTutorial);
            }
            else
            {
                CurrentStep = TutorialEnums.Step.None;
            }

            SetOutputVariables();
        }

        private void SetOutputVariables()
        {
            // Derived only from CurrentTutorial, so it is also true on non-tutorial levels.
            isTutorialCompleted.Value = CurrentTutorial == TutorialEnums.Tutorial.None;
        }

        private void OnNewTutorialSystemPI()
        {
            // Keeps the shared flag in step when new persistence information arrives.
            SetOutputVariables();
        }
        
        [ContextMenu(nameof(CompleteAllTutorials))]
        public void CompleteAllTutorials()
        {
            // Saves every enum value as completed, without touching the current tutorial or output
            // flag.
            foreach (TutorialEnums.Tutorial tutorial in Enum.GetValues(typeof(TutorialEnums.Tutorial)))
            {
                PersistenceInformation.AddCompletedTutorial(tutorial);
            }
            SavePersistenceInformation();
        }

        #region UnityMethods
        private void OnEnable()
        {
            OnNewPersistenceInformation += OnNewTutorialSystemPI;
            // Position is reset whenever the asset is enabled, so it never carries over; only
            // completions persist.
            CurrentTutorial = TutorialEnums.Tutorial.None;
            CurrentStep = TutorialEnums.Step.None;
        }

        private void OnDisable()
        {
            // Unsubscribing here pairs with OnEnable so the handler is not registered twice.
            OnNewPersistenceInformation -= OnNewTutorialSystemPI;
        }

        private void OnValidate()
        {
            ScriptableObjectUtils.ValidateOneInResources<TutorialSystem>();
            TutorialEnums.OnValidate();
        }

        [Header("Output")]
        [SerializeField, NonNull] private SharedBoolean isTutorialCompleted = default;
        [SerializeField, NonNull] private SharedEvent tutorialStepCompleted = default;
        
        [Header("References")]
        [SerializeField, NonNull] private LevelsSystem levelsSystem = default;
        /// <summary>
        /// Each level asset selects one chain in GetTutorialChain.
        /// </summary>
        [SerializeField, NonNull] private LevelDefinition tutorial1Level = default;
        [SerializeField, NonNull] private LevelDefinition tutorialCameraLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialWoOxygen1Level = default;
        [SerializeField, NonNull] private LevelDefinition tutorialWoOxygen2Level = default;
        [SerializeField, NonNull] private LevelDefinition tutorialSplitterLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialFoodieLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialBreatherLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialPlantyLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialExtremoLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialPhageLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialGoalMoreLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialGoalTargetLevel = default;
        [SerializeField, NonNull] private LevelDefinition tutorialGoalOnlyLevel = default;
        #endregion
    }
}
