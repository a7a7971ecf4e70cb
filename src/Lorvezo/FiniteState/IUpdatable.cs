/*
 * Declares the per-frame update used by graph nodes, and the mode that decides whether a state
 * node honours locks.
 */
using UnityEngine;

namespace Lorvezo.FiniteState
{
    public interface IUpdatable
    {
        void Update();
    }
    public enum StateChangeMode
    {
        Auto = 0,
        Manual = 1
    }
}
