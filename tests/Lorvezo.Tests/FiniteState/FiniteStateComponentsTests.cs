/*
 * Checks the components that follow FiniteState assets, each reacting when a state is entered or
 * exited: showing an object, setting Animator parameters, playing a timeline, restoring a
 * transform pose, and forwarding UnityEvents or shared events. Every test gets two fresh states
 * and a reset engine from the base class, spawns components whose private serialized fields are
 * written through Serialized.Set before they wake, and then drives the states with EnterState and
 * ExitState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lorvezo.FiniteState;
using Lorvezo.Primitives.Events;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using State = Lorvezo.FiniteState.FiniteState;

namespace Lorvezo.Tests.FiniteState
{
    public class FiniteStateComponentsTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so these states never carry
        /// entries over from another test.
        /// </summary>
        private readonly State play = ScriptableObject.CreateInstance<State>();
        private readonly State pause = ScriptableObject.CreateInstance<State>();

        [Fact]
        public void EnableWithFiniteStateShowsTheObjectOnlyWhileTheStateIsActive()
        {
            var enable = Spawn<EnableWithFiniteState>(e => e.state = play);
            // Neither state has been entered yet, so waking the component hides its object.
            Assert.False(enable.gameObject.activeSelf);

            play.EnterState();
            Assert.True(enable.gameObject.activeSelf);
            play.ExitState();
            Assert.False(enable.gameObject.activeSelf);
        }

        [Fact]
        public void MultipleEnableWithFiniteStateShowsOnAnyEntryAndHidesOnAnyExit()
        {
            // Each call spawns a fresh component listening to both states, so a second one can be
            // created after a state is already active.
            MultipleEnableWithFiniteState Enable() =>
                Spawn<MultipleEnableWithFiniteState>(e => Serialized.Set(e, "states", new[] { play, pause }));
            var idle = Enable();
            Assert.False(idle.gameObject.activeSelf);

            play.EnterState();
            Assert.True(idle.gameObject.activeSelf);
            var enable = Enable();
            // This one wakes while play is active and comes up shown without any further entry.
            Assert.True(enable.gameObject.activeSelf);

            // Pause is entered before play exits, yet the object hides: any exit hides it even
            // while another listed state stays active.
            pause.EnterState();
            play.ExitState();
            Assert.False(enable.gameObject.activeSelf);
        }

        [Fact]
        public void AnimatorParameterFollowsTheStatesByItsType()
        {
            // One controller with a bool, an int and a trigger parameter, so the same component
            // can be checked against each parameter type.
            var controller = new RuntimeAnimatorController()
                .AddParameter("Open", AnimatorControllerParameterType.Bool)
                .AddParameter("Level", AnimatorControllerParameterType.Int)
                .AddParameter("Pulse", AnimatorControllerParameterType.Trigger);
            AnimatorParameterWithFiniteState With(string parameter) => Spawn<AnimatorParameterWithFiniteState>(a =>
            {
                a.GetComponent<Animator>().runtimeAnimatorController = controller;
                Serialized.Set(a, "states", new[] { play, pause });
                Serialized.Set(a, "parameter", parameter);
            });
            var open = With("Open").GetComponent<Animator>();
            var level = With("Level").GetComponent<Animator>();
            var pulse = With("Pulse").GetComponent<Animator>();

            // Entering pause, the second listed state, is enough: the bool turns true, the int
            // becomes 1 and the trigger is set.
            pause.EnterState();
            Assert.True(open.GetBool("Open"));
            Assert.Equal(1, level.GetInteger("Level"));
            Assert.True(pulse.GetBool("Pulse"));

            // Exiting resets each kind: the bool to false, the int to 0 and the trigger cleared.
            pause.ExitState();
            Assert.False(open.GetBool("Open"));
            Assert.Equal(0, level.GetInteger("Level"));
            Assert.False(pulse.GetBool("Pulse"));
        }

        [Fact]
        public void AnimatorParameterIsSetAtOnceWhenAStateIsAlreadyActive()
        {
            // The state is entered before the component exists, so the parameter can only be set
            // while the component wakes.
            play.EnterState();
            var animator = Spawn<AnimatorParameterWithFiniteState>(a =>
            {
                a.GetComponent<Animator>().runtimeAnimatorController =
                    new RuntimeAnimatorController().AddParameter("Open", AnimatorControllerParameterType.Bool);
                Serialized.Set(a, "states", new[] { play });
                Serialized.Set(a, "parameter", "Open");
            }).GetComponent<Animator>();

            Assert.True(animator.GetBool("Open"));
        }

        [Fact]
        public void PlayTimelinePlaysOnEachEntryAndAtStartWhenAlreadyActive()
        {
            var director = Spawn<PlayTimelineWithFiniteState>(p => Serialized.Set(p, "state", play)).GetComponent<PlayableDirector>();
            var plays = 0;
            // Counts each time the director starts playing.
            director.played += d => plays++;

            play.EnterState();
            play.ExitState();
            play.EnterState();
            // Two entries give two plays; the exit in between starts nothing.
            Assert.Equal(2, plays);

            var late = Spawn<PlayTimelineWithFiniteState>(p => Serialized.Set(p, "state", play)).GetComponent<PlayableDirector>();
            var unassigned = Spawn<PlayTimelineWithFiniteState>().GetComponent<PlayableDirector>();
            // The component spawned while play was already active starts its timeline only after a
            // frame has run; the one with no state assigned must stay idle, and the base class
            // fails the test if it threw.
            EngineLoop.Frame();
            Assert.Equal(PlayState.Playing, late.state);
            Assert.NotEqual(PlayState.Playing, unassigned.state);
        }

        [Fact]
        public void TransformResetRestoresTheAwakePoseOnEntry()
        {
            // The position set here, before the object wakes, is the pose recorded and restored
            // later.
            var reset = Spawn<TransformResetWithFiniteState>(t =>
            {
                t.transform.localPosition = new Vector3(1, 2, 3);
                Serialized.Set(t, "states", new[] { play });
            });
            // The pose is moved away from the recorded one after waking, so the entry below has
            // something to restore.
            reset.transform.localPosition = Vector3.zero;
            reset.transform.Rotate(Vector3.up, 90);
            reset.transform.localScale = new Vector3(2, 2, 2);

            play.EnterState();

            Assert.Equal(new Vector3(1, 2, 3), reset.transform.localPosition);
            // Rotation returns to identity and scale to one, the pose the object had when it woke.
            Assert.Equal(Quaternion.identity, reset.transform.localRotation);
            Assert.Equal(Vector3.one, reset.transform.localScale);

            // A disabled component no longer restores the pose, so the zero position written next
            // survives a fresh entry.
            reset.enabled = false;
            reset.transform.localPosition = Vector3.zero;
            play.ExitState();
            play.EnterState();
            Assert.Equal(Vector3.zero, reset.transform.localPosition);
        }

        [Fact]
        public void FiniteStatesEventsForwardEveryListedStateEvenWhileInactive()
        {
            var heard = new List<string>();
            var events = Spawn<FiniteStatesEvents>(f =>
            {
                Serialized.Set(f, "states", new[] { play, pause });
                Serialized.Set(f, "onEnterState", Recording(heard, "enter"));
                Serialized.Set(f, "onExitState", Recording(heard, "exit"));
            });
            // The object is inactive, yet every enter and exit below is still forwarded.
            events.gameObject.SetActive(false);

            play.EnterState();
            pause.EnterState();
            play.ExitState();

            // Each entry of a listed state fires the enter event and the exit of play fires the
            // exit event, in call order.
            Assert.Equal(new[] { "enter", "enter", "exit" }, heard);
        }

        [Fact]
        public void MultipleFiniteStateEventsFireOnlyWhileEnabled()
        {
            var heard = new List<string>();
            // Listener is a non-public nested type, so it is built by reflection and placed in an
            // array of its own element type to match the listeners field.
            var listenerType = typeof(MultipleFiniteStateEvents).GetNestedType("Listener", BindingFlags.NonPublic);
            var listener = Activator.CreateInstance(listenerType);
            Serialized.Set(listener, "state", play);
            Serialized.Set(listener, "onEnterState", Recording(heard, "enter"));
            Serialized.Set(listener, "onExitState", Recording(heard, "exit"));
            var listeners = Array.CreateInstance(listenerType, 1);
            listeners.SetValue(listener, 0);
            var events = Spawn<MultipleFiniteStateEvents>(m => Serialized.Set(m, "listeners", listeners));

            play.EnterState();
            play.ExitState();
            events.enabled = false;
            play.EnterState();

            // The third entry happens after the component is disabled and is not heard.
            Assert.Equal(new[] { "enter", "exit" }, heard);
        }

        [Fact]
        public void FiniteStateAnySharedEventsRaiseTheirEventsWithTheirValues()
        {
            var plain = ScriptableObject.CreateInstance<SharedEvent>();
            var score = ScriptableObject.CreateInstance<SharedEvent<int>>();
            var heard = new List<object>();
            plain.AddListener(() => heard.Add("plain"));
            score.AddListener(v => heard.Add(v));
            // This invocation keeps its default type and raises the event with no value; the exit
            // one is set to the integer type and passes 42.
            var onEnter = new AnySharedEventInvocation();
            Serialized.Set(onEnter, "sharedEvent", plain);
            var onExit = new AnySharedEventInvocation();
            Serialized.Set(onExit, "type", AnySharedEventInvocationType.Integer);
            Serialized.Set(onExit, "sharedEvent", score);
            Serialized.Set(onExit, "integerValue", 42);
            var events = Spawn<FiniteStateAnySharedEvents>(f =>
            {
                Serialized.Set(f, "state", play);
                Serialized.Set(f, "onEnterState", new[] { onEnter });
                Serialized.Set(f, "onExitState", new[] { onExit });
            });

            play.EnterState();
            play.ExitState();
            // Deactivating and reactivating the object must resume listening, so the third entry
            // is heard as "plain" again.
            events.gameObject.SetActive(false);
            events.gameObject.SetActive(true);
            play.EnterState();

            Assert.Equal(new object[] { "plain", 42, "plain" }, heard);
            Assert.Empty(Errors());
        }

        [Fact]
        public void AnySharedEventInvocationValidationReportsAMissingOrMismatchedEvent()
        {
            // One invocation has no event at all and the other is typed Boolean but holds a string
            // event; each is expected to log one error.
            var missing = new AnySharedEventInvocation();
            var mismatched = new AnySharedEventInvocation();
            Serialized.Set(mismatched, "type", AnySharedEventInvocationType.Boolean);
            Serialized.Set(mismatched, "sharedEvent", ScriptableObject.CreateInstance<SharedEvent<string>>());

            missing.Validate();
            mismatched.Validate();

            Assert.Equal(2, Errors().Count());
        }
    }
}
