using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Lorvezo.Extensions;
using UnityEngine;

namespace Lorvezo.Localisation
{
	/// <summary>
	/// to be a class serializable in Unity, must respect these constraints:
	/// - Derive from System.Object or any class derived from it
	/// - Not be abstract and not be a generic type
	/// - Have the [Serializable] attribute
	/// - Fields that must be serialized: Must be public, or have the [SerializeField] attribute.
	/// - Fields that should be excluded from serialisation: Must be NonSerialized.
	/// </summary>
	[Serializable]
	public class LocalisationEntry : IEquatable<LocalisationEntry>
	{
		[SerializeField]
		private string id = string.Empty;

		[SerializeField]
		private List<string> lines = new List<string>() {string.Empty};

		/// <summary>
		/// "\r\n" is tried first, so "a\r\nb" splits to ["a","b"], not ["a","","b"].
		/// </summary>
		private static readonly Regex NewlineExpr = new Regex(@"\r\n|\r|\n", RegexOptions.Compiled);

		public LocalisationEntry() { }

		/// <summary>
		/// Splitting "" gives [""], so an empty text still has one line.
		/// </summary>
		public LocalisationEntry(string id, string lines)
		{
			this.id = id;
			this.lines = NewlineExpr.Split(lines).ToList();
		}

		public string ID => id;

		public ReadOnlyCollection<string> Lines => lines.AsReadOnly();

		/// <summary>
		/// Rejoins with Environment.NewLine, so line breaks are normalised: "a\nb" comes back as
		/// "a\r\nb" on Windows.
		/// </summary>
		public string GetJoined()
		{
			return string.Join(Environment.NewLine, Lines);
		}

		public void SetJoined(string value)
		{
			lines = NewlineExpr.Split(value).ToList();
		}

		public override string ToString()
		{
			return $"{nameof(LocalisationEntry)}(id: {id}, lines: {lines.ToStringElementWise()})";
		}

		public bool Equals(LocalisationEntry other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Lines are compared after splitting, so texts that differ only in line break style
			// compare equal.
			return id == other.id && lines.SequenceEqual(other.lines);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((LocalisationEntry) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = id != null ? id.GetHashCode() : 0;
				foreach (string line in lines)
				{
					hashCode = (hashCode * 397) ^ (line != null ? line.GetHashCode() : 0);
				}

				return hashCode;
			}
		}
	}
}
