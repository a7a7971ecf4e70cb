using System;
using System.Collections.Generic;
using System.Linq;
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
	public class LocalisationEntriesFile : IEquatable<LocalisationEntriesFile>, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Exposed only read-only; entries are added one by one, and serialization deduplicates and
		/// sorts them.
		/// </summary>
		[SerializeField]
		private List<LocalisationEntry> entries = new List<LocalisationEntry>();

		/// <summary>
		/// The Localisation directory constructor overwrites this with the file's name on disk.
		/// </summary>
		[SerializeField]
		private string fileName = string.Empty;

		public IReadOnlyList<LocalisationEntry> Entries => entries;

		public string FileName
		{
			get => fileName;
			set => fileName = value;
		}

		public void AddEntry(LocalisationEntry entry)
		{
			entries.Add(entry);
		}

		public static LocalisationEntriesFile CreateLocalisationEntriesFile(string fileName)
		{
			return new LocalisationEntriesFile()
			{
				fileName = fileName
			};
		}

		public override string ToString()
		{
			return $"{nameof(LocalisationEntriesFile)}(fileName: {fileName}, entries: {entries.ToStringElementWise()})";
		}

		public bool Equals(LocalisationEntriesFile other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return fileName.Equals(other.fileName) && entries.SequenceEqual(other.entries);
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

			return Equals((LocalisationEntriesFile) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = fileName != null ? fileName.GetHashCode() : 0;
				foreach (LocalisationEntry entry in entries)
				{
					hashCode = (hashCode * 397) ^ (entry != null ? entry.GetHashCode() : 0);
				}

				return hashCode;
			}
		}

		/// <summary>
		/// Triggered on the object being serialized during serialization.
		/// </summary>
		public void OnBeforeSerialize()
		{
			// Distinct uses LocalisationEntry.Equals, so it drops only entries equal in both id
			// and lines. Two entries with one id but different text both stay, and RebuildDicts
			// keeps the first.
			entries = entries.Distinct().ToList();
			// Ordinal order puts "B" before "a". List.Sort is not stable, so entries sharing an id
			// may swap places.
			entries.Sort((a, b) => string.CompareOrdinal(a.ID, b.ID));
		}

		/// <summary>
		/// Triggered on the object after its deserialization.
		/// </summary>
		public void OnAfterDeserialize()
		{
			
		}
	}
}
