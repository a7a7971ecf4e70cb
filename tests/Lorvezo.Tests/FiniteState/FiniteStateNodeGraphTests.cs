/*
 * Builds finite-state graphs in code and checks how the graph moves between states frame by frame.
 * Nodes are added with `graph.AddNode`, their private serialized fields are set by name, and their
 * ports are joined by port name. All nodes and connections must exist before `Run`, which loads
 * the graph and spawns the updater that drives it once per engine frame. Each state records its
 * name in `entered` when it is entered, so the tests assert the exact order of entries, including
 * re-entries after a restart.
 */
using System.Collections.Generic;
using Lorvezo.FiniteState;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using UnityEngine.SceneManagement;
using XNode;
using Xunit;
using State = Lorvezo.FiniteState.FiniteState;

namespace Lorvezo.Tests.FiniteState
{
    public class FiniteStateNodeGraphTests : EngineTest
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own graph
        /// and an empty `entered` list.
        /// </summary>
        private readonly FiniteStateNodeGraph graph = ScriptableObject.CreateInstance<FiniteStateNodeGraph>();
        private readonly List<string> entered = new List<string>();

        private State NewState(string name)
        {
            var state = Asset<State>(name);
            // The name is added on every entry, not just the first, which is how the restart test
            // sees "A" twice.
            state.OnEnterState += () => entered.Add(name);
            return state;
        }

        /// <summary>
        /// Defaults to priority 0 and Auto change mode, the setup used unless a test needs
        /// priorities or manual locking.
        /// </summary>
        private FiniteStateNode StateNode(State state, int priority = 0, StateChangeMode mode = StateChangeMode.Auto)
        {
            var node = graph.AddNode<FiniteStateNode>();
            Serialized.Set(node, "finiteState", state);
            Serialized.Set(node, "priority", priority);
            Serialized.Set(node, "changeMode", mode);
            return node;
        }

        /// <summary>
        /// The port names must match the ones the node types declare, for example "exit" on a state
        /// node and "input" on a condition.
        /// </summary>
        private static void Connect(Node from, string output, Node to, string input) =>
            from.GetOutputPort(output).Connect(to.GetInputPort(input));

        private TimedCondition Timed(float seconds)
        {
            var timed = graph.AddNode<TimedCondition>();
            // The time is stored as a constant `FlexibleFloat`; a later test swaps in a shared
            // variable on that same object.
            Serialized.Set(timed, "time", new FlexibleFloat(seconds));
            return timed;
        }

        /// <summary>The graph asset loaded and driven from a scene by its updater.</summary>
        private void Run()
        {
            // The graph is loaded before the updater is spawned, so it is already loaded when the
            // updater first drives it.
            graph.Load();
            Spawn<FiniteStateNodeGraphUpdater>(u => Serialized.Set(u, "graph", graph));
        }

        [Fact]
        public void StartEntersTheFirstStateThenTimeMovesOnAndRestartBeginsAgain()
        {
            var start = graph.AddNode<StartNode>();
            var a = StateNode(NewState("A"));
            var timed = Timed(1f);
            var b = StateNode(NewState("B"));
            var restart = graph.AddNode<RestartNode>();
            Connect(start, "start", a, "enter");
            Connect(a, "exit", timed, "input");
            Connect(timed, "output", b, "enter");
            Connect(b, "exit", restart, "finish");
            Run();

            // On the first frame the start node passes straight into A.
            EngineLoop.Frame(0.25f);
            Assert.Equal(new[] { "A" }, entered);
            Assert.Equal(a.State, graph.Current);

            // With time = 1 and 0.25 s frames the condition turns true on its fifth update once A is
            // current.
            EngineLoop.Frames(4, 0.25f);
            Assert.Equal(new[] { "A" }, entered);
            // This is the sixth frame overall, and the timer's fifth update. B is entered and A is
            // no longer active.
            EngineLoop.Frame(0.25f);
            Assert.Equal(new[] { "A", "B" }, entered);
            Assert.False(a.State.IsActive);

            // B's exit leads to the restart node, so the graph has no current state for a frame
            // and remembers B as the previous one.
            EngineLoop.Frame(0.25f);
            Assert.Null(graph.Current);
            Assert.Equal(b.State, graph.Previous);
            Assert.False(b.State.IsActive);

            // One frame after the restart, control comes back through the start node and A is
            // entered again.
            EngineLoop.Frame(0.25f);
            Assert.Equal(new[] { "A", "B", "A" }, entered);
            Assert.Equal(a.State, graph.Current);
        }

        [Fact]
        public void TimedConditionTakesItsTimeFromASharedVariable()
        {
            var start = graph.AddNode<StartNode>();
            var a = StateNode(NewState("A"));
            var timed = Timed(1f);
            var seconds = Asset<SharedFloat>("Seconds");
            seconds.Value = 0.5f;
            // This replaces the variable inside the existing `FlexibleFloat`, so the constant 1 s
            // gives way to 0.5 s. By the same count as the first test, 0.5 s at 0.25 s frames
            // turns true on the third update after A, which is the fourth frame.
            Serialized.Set(Serialized.Get<FlexibleFloat>(timed, "time"), "variable", seconds);
            var b = StateNode(NewState("B"));
            Connect(start, "start", a, "enter");
            Connect(a, "exit", timed, "input");
            Connect(timed, "output", b, "enter");
            Run();

            EngineLoop.Frames(3, 0.25f);
            Assert.Equal(new[] { "A" }, entered);
            EngineLoop.Frame(0.25f);

            Assert.Equal(new[] { "A", "B" }, entered);
        }

        [Fact]
        public void SceneConditionLetsItsInputThroughOnlyWhileTheSceneIsLoaded()
        {
            // The scene is only registered here and not yet loaded, so the scene condition blocks
            // the start for the first frames.
            SceneManager.RegisterScene("Level", () => new GameObject("Board"));
            var start = graph.AddNode<StartNode>();
            var scene = graph.AddNode<SceneCondition>();
            Serialized.Set(scene, "sceneName", "Level");
            var timed = Timed(0f);
            var a = StateNode(NewState("A"));
            var restart = graph.AddNode<RestartNode>();
            Connect(start, "start", scene, "input");
            Connect(scene, "output", a, "enter");
            Connect(a, "exit", timed, "input");
            Connect(timed, "output", restart, "finish");
            Run();

            EngineLoop.Frames(3);
            Assert.Empty(entered);

            // After the additive load, one frame is enough for the condition to let the start
            // through into A.
            SceneManager.LoadScene("Level", LoadSceneMode.Additive);
            EngineLoop.Frame();
            Assert.Equal(new[] { "A" }, entered);

            // Once the scene is unloaded, A leaves through the zero-time timer to the restart
            // node. The way back through the scene condition is now closed, so A is not entered
            // again and the graph stays without a current state.
            SceneManager.UnloadSceneAsync("Level");
            EngineLoop.Frames(5);
            Assert.Equal(new[] { "A" }, entered);
            Assert.Null(graph.Current);
        }

        [Fact]
        public void TheHighestStagedPriorityWins()
        {
            var start = graph.AddNode<StartNode>();
            var a = StateNode(NewState("A"));
            var timed = Timed(0f);
            var low = StateNode(NewState("Low"), 1);
            var high = StateNode(NewState("High"), 3);
            Connect(start, "start", a, "enter");
            Connect(a, "exit", timed, "input");
            // Both state nodes hang off the same output, so both are staged at once. Priority 3
            // beats priority 1, and only "High" is entered.
            Connect(timed, "output", low, "enter");
            Connect(timed, "output", high, "enter");
            Run();

            EngineLoop.Frames(3);

            Assert.Equal(new[] { "A", "High" }, entered);
        }

        [Fact]
        public void ALockedManualStateHoldsTheGraphUntilUnlocked()
        {
            var start = graph.AddNode<StartNode>();
            var a = StateNode(NewState("A"), 0, StateChangeMode.Manual);
            var b = StateNode(NewState("B"));
            Connect(start, "start", a, "enter");
            Connect(a, "exit", b, "enter");
            Run();

            // A is in Manual mode and locked, so even with a direct exit to B it stays current for
            // four frames.
            a.Lock();
            EngineLoop.Frames(4);
            Assert.Equal(new[] { "A" }, entered);
            Assert.True(a.Locked);

            // One frame after unlocking is enough for the graph to move on to B.
            a.Unlock();
            EngineLoop.Frame();
            Assert.Equal(new[] { "A", "B" }, entered);
        }

        [Fact]
        public void AStateNodeWithoutItsStateIsReported()
        {
            // This state node never gets `finiteState` set, so loading the graph logs the
            // missing-state error.
            graph.AddNode<FiniteStateNode>();

            graph.Load();

            Assert.Contains("[Finite State] State node missing an assigned finite state!", Errors());
        }
    }
}
