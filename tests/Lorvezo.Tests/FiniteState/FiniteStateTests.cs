/*
 * Checks a single `FiniteState` asset on its own, without a graph: enter and exit events with
 * their `IsActive` flag, a listener added while active, `ResetState`, and destroying the asset.
 * Listeners are counted or recorded so each test can show exactly which calls reached them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Lorvezo.Tests.FiniteState
{
    public class FiniteStateTests : EngineTest
    {
        [Fact]
        public void EntryAndExitReachTheirListeners()
        {
            var state = Asset<Lorvezo.FiniteState.FiniteState>("Play");
            var heard = new List<string>();
            state.OnEnterState += () => heard.Add("enter");
            state.OnExitState += () => heard.Add("exit");

            state.EnterState();
            Assert.True(state.IsActive);
            state.ExitState();

            Assert.False(state.IsActive);
            Assert.Equal(new[] { "enter", "exit" }, heard);
        }

        [Fact]
        public void AListenerAddedToAnActiveStateIsCalledAtOnce()
        {
            var state = Asset<Lorvezo.FiniteState.FiniteState>("Play");
            var entered = 0;
            state.OnEnterState += () => entered++;
            Assert.Equal(0, entered);

            state.EnterState();
            // Because the state is already active, the new listener runs at once. The count
            // becomes 1 from the first entry plus 10, which is 11.
            state.OnEnterState += () => entered += 10;

            Assert.Equal(11, entered);
        }

        [Fact]
        public void ResetStateDropsListenersBeforeExiting()
        {
            var state = Asset<Lorvezo.FiniteState.FiniteState>("Play");
            var heard = 0;
            state.OnEnterState += () => heard++;
            state.OnExitState += () => heard++;
            state.EnterState();

            // `ResetState` removes both listeners before it exits, so neither its own exit nor the
            // following enter and exit are heard, and the count stays at 1.
            state.ResetState();
            state.EnterState();
            state.ExitState();

            Assert.Equal(1, heard);
        }

        [Fact]
        public void DestroyingTheAssetResetsIt()
        {
            var state = Asset<Lorvezo.FiniteState.FiniteState>("Play");
            var exits = 0;
            state.OnExitState += () => exits++;
            state.EnterState();

            // Destroying the asset leaves it inactive without calling the exit listener.
            Object.DestroyImmediate(state);

            Assert.False(state.IsActive);
            Assert.Equal(0, exits);
        }
    }
}
