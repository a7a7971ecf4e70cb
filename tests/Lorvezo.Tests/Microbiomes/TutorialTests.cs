/*
 * Sets up tutorial tests and checks the tutorial system itself: the order of steps, entering and
 * leaving the tutorial state, saving and resetting completed tutorials, and the step and tutorial
 * chains. TutorialLevelTest makes the level under test the camera tutorial's level. It points the
 * persistent data path at a fresh temporary folder, so completions saved in one test do not reach
 * another. It also records in Steps the current step each time a step completes. Because that step
 * is read after the system advances, completing Camera_0 records Camera_1 and the last completion
 * records None.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvezo.Microbiomes;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using Xunit;
using Step = Lorvezo.Microbiomes.TutorialEnums.Step;
using Tutorial = Lorvezo.Microbiomes.TutorialEnums.Tutorial;

namespace Lorvezo.Tests.Microbiomes
{
    /// <summary>
    /// Levels whose definition is the camera tutorial's level, with completed tutorials kept in a
    /// folder of the test's own.
    /// </summary>
    public abstract class TutorialLevelTest : GameTest
    {
        private readonly string folder = Directory.CreateTempSubdirectory("lorvezo-save-").FullName;
        protected readonly List<Step> Steps = new List<Step>();

        protected TutorialLevelTest()
        {
            Application.persistentDataPath = folder;
            Serialized.Set(Level.TutorialSystem, "tutorialCameraLevel", Level.Definition);
            Level.TutorialStepCompleted.AddListener(() => Steps.Add(Level.TutorialSystem.CurrentStep));
        }

        protected TutorialSystem System => Level.TutorialSystem;

        /// <summary>Completes the current step and runs the frame on which the player's turn is entered again.</summary>
        protected void CompleteStep()
        {
            System.CompletedStep();
            EngineLoop.Frame();
        }

        public override void Dispose()
        {
            // Deleted recursively, so any saved files inside go with it.
            Directory.Delete(folder, true);
            base.Dispose();
        }
    }

    public class TutorialTests : TutorialLevelTest
    {
        /// <summary>
        /// Reads the system's private completion flag so it can be checked alongside the state
        /// machine.
        /// </summary>
        private bool Completed => Serialized.Get<SharedBoolean>(System, "isTutorialCompleted").Value;

        [Fact]
        public void ATutorialLevelWalksItsStepsInTheTutorialStateThenPlays()
        {
            // Loading starts at Camera_0 in the tutorial state, with the flag still false.
            Level.Load();
            Assert.True(System.IsTutorialLevel);
            Assert.Equal(Step.Camera_0, System.CurrentStep);
            Assert.True(Level.Tutorial.IsActive);
            Assert.False(Completed);

            CompleteStep();
            CompleteStep();
            // With two of three steps done, the tutorial state is still active.
            Assert.True(Level.Tutorial.IsActive);
            CompleteStep();

            Assert.Equal(new[] { Step.Camera_1, Step.Camera_2, Step.None }, Steps);
            Assert.True(Level.Placement.IsActive);
            Assert.False(Level.Tutorial.IsActive);
            Assert.True(Completed);
            // The finished camera tutorial is recorded in the persisted list.
            Assert.Equal(new[] { Tutorial.Camera }, System.PersistenceInformation.CompletedTutorials);
        }

        [Fact]
        public void ALevelLoadedAgainGatesItsControlsAsOnAFirstStart()
        {
            Level.AddStock(Sugar, 1).Load();
            CompleteStep();
            CompleteStep();
            CompleteStep();
            Assert.True(Level.Placement.IsActive);

            // After the finished tutorial is cleared and the level loads again, stock and
            // placement must be gated as they were on the first start.
            System.ResetCurrentTutorial();
            Level.Load();

            Assert.True(Level.Tutorial.IsActive);
            Assert.False(Level.Placement.IsActive);
            Assert.False(Level.Stock.Iterator.Single().GetComponent<UnityEngine.UI.Button>().interactable);
        }

        [Fact]
        public void ALevelWithoutATutorialRunsNoneAfterOneLeftUnfinished()
        {
            Level.Load();

            // Swaps the current level for one without a tutorial while the camera tutorial is
            // unfinished; InitializeLevel then runs no step and sets the flag to complete.
            Serialized.Set(Serialized.Get<LevelsSystem>(System, "levelsSystem"), "currentLevel", Asset<LevelDefinition>("Plain"));
            System.InitializeLevel();

            Assert.Equal(Step.None, System.CurrentStep);
            Assert.True(Completed);
        }

        [Fact]
        public void ACompletedTutorialIsNotRepeatedUntilReset()
        {
            Level.Load();
            System.CompleteAllTutorials();
            // A second system with the same name and the same four serialized references sees the
            // completions saved by CompleteAllTutorials.
            var next = EngineLoop.LoadAsset<TutorialSystem>(t =>
            {
                t.name = System.name;
                foreach (var field in new[] { "levelsSystem", "isTutorialCompleted", "tutorialStepCompleted", "tutorialCameraLevel" })
                    Serialized.Set(t, field, Serialized.Get<Object>(System, field));
            });

            next.InitializeLevel();
            Assert.Equal(Step.None, next.CurrentStep);
            Assert.Contains(Tutorial.GoalOnly, next.PersistenceInformation.CompletedTutorials);

            // After the reset, the camera tutorial is gone from the list and starts again at
            // Camera_0.
            next.ResetCurrentTutorial();
            next.InitializeLevel();
            Assert.Equal(Step.Camera_0, next.CurrentStep);
            Assert.DoesNotContain(Tutorial.Camera, next.PersistenceInformation.CompletedTutorials);
        }

        [Fact]
        public void TheTutorialChainsWalkStepByStepAndTutorialByTutorial()
        {
            // Next crosses from one tutorial's last step to the next tutorial's first step, and
            // returns None after the last step, for None, and after the last tutorial.
            Assert.Equal(Step.SplitterBehaviour_0, TutorialEnums.Next(Step.Objective_1));
            Assert.Equal(Step.None, TutorialEnums.Next(Step.Turn_1));
            Assert.Equal(Step.None, TutorialEnums.Next(Step.None));
            Assert.Equal(Tutorial.InterfaceLevel, TutorialEnums.Next(Tutorial.Welcome));
            Assert.Equal(Tutorial.None, TutorialEnums.Next(Tutorial.Objective));
            Assert.Equal(Step.Phases_0, TutorialEnums.First(Tutorial.Phases));
            Assert.Equal(Step.None, TutorialEnums.First(Tutorial.None));

            // OnValidate checks the chains and must log no errors.
            TutorialEnums.OnValidate();
            Assert.Empty(Errors());
        }
    }
}
