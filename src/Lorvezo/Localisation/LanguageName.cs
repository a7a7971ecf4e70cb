/*
 * Pairs a language id with a name and compares by both values, so equal pairs hash alike.
 */
using System;
using UnityEngine;

namespace Lorvezo.Localisation
{
	/// <summary>
	/// The name of a language, written in the language with the given id.
	/// </summary>
	[Serializable]
	public class LanguageName : IEquatable<LanguageName>
	{
		[SerializeField]
		private string id = string.Empty;

		[SerializeField]
		private string name = string.Empty;

		public string ID => id;

		public string Name => name;

		public static LanguageName CreateLanguageName(string id, string name)
		{
			// The object initializer stores both values as given, null included, with no checks.
			return new LanguageName()
			{
				id = id,
				name = name
			};
		}

		public override string ToString()
		{
			return $"{nameof(LanguageName)}(id: {id}, name: {name})";
		}

		public bool Equals(LanguageName other)
		{
			if (other == null)
			{
				return false;
			}

			// Both strings are compared ordinally. A null other is never equal.
			return id == other.id && name == other.name;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as LanguageName);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The unchecked block lets the multiplication wrap on overflow instead of
				// throwing. A null field contributes 0 to the hash.
				return ((id != null ? id.GetHashCode() : 0) * 397) ^ (name != null ? name.GetHashCode() : 0);
			}
		}
	}
}
