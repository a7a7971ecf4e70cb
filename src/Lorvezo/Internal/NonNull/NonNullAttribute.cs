/*
 * Defines a marker attribute with no data, based on Unity's PropertyAttribute and allowed on both
 * fields and classes.
 */
using System;
using UnityEngine;

namespace Lorvezo.Internal.NonNull  {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
	public class NonNullAttribute : PropertyAttribute { }
}
