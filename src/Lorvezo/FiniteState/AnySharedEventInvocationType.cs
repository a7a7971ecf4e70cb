/*
 * Chooses which stored value, if any, an AnySharedEventInvocation passes to its event.
 */
using System;
using Lorvezo.Primitives.Events;
using Lorvezo.Primitives.Variables;
using UnityEngine;

namespace Lorvezo.FiniteState
{
    public enum AnySharedEventInvocationType
    {
        Empty = 0,
        Boolean = 1,
        Float = 2,
        Integer = 3,
        String = 4,
    }
}
