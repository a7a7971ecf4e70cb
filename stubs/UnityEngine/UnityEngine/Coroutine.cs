// Stand-in for Unity's coroutines and the WaitUntil yield instruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs on its owner's frames until its iterator ends or it is stopped. A nested iterator runs at
    /// once; WaitUntil is checked from the next frame on, after Update.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int lastStepFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            EngineLoop.coroutines.Remove(this);
        }

        /// <summary>Resumes once a frame, when what it waits for has come.</summary>
        internal void Resume()
        {
            if (done || lastStepFrame == Time.frameCount) return;
            switch (waitingFor)
            {
                case CustomYieldInstruction instruction when instruction.keepWaiting:
                case Coroutine other when !other.done:
                case AsyncOperation operation when !operation.isDone:
                    return;
            }
            Step();
        }

        internal void Step()
        {
            lastStepFrame = Time.frameCount;
            while (!done)
            {
                var routine = stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    // As in Unity: the exception is logged and the coroutine ends.
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                waitingFor = routine.Current;
                if (waitingFor is IEnumerator nested && !(waitingFor is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                return;
            }
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    /// <summary>An operation that completes over frames, such as a scene load.</summary>
    public class AsyncOperation
    {
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
