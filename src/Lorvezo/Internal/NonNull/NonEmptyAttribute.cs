/*
 * Defines a marker attribute with no data, allowed only on fields and based on Unity's
 * PropertyAttribute.
 */
using System;
using UnityEngine;

namespace Lorvezo.Internal.NonNull  {
	[AttributeUsage(AttributeTargets.Field)]
	public class NonEmptyAttribute : PropertyAttribute { }
}
