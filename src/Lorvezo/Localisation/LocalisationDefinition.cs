/*
 * Describes one localisation: its id, author, sprite and its name as written in other languages,
 * stored as serialized fields that Unity's JsonUtility reads and writes. Culture is not serialized
 * but derived from the id by UpdateCulture in OnAfterDeserialize, so a definition made by
 * CreateLocalisationDefinition keeps a null Culture until it passes through deserialization, and
 * callers fall back with ??. Equality and the hash use the four serialized fields, with names
 * compared in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lorvezo.Extensions;
using UnityEngine;

namespace Lorvezo.Localisation
{
	[Serializable]
	public class LocalisationDefinition : IEquatable<LocalisationDefinition>, ISerializationCallbackReceiver
	{
		[SerializeField]
		private string id = string.Empty;

		[SerializeField]
		private string author = string.Empty;

		[SerializeField]
		private string sprite = string.Empty;

		[SerializeField] private List<LanguageName> names = new List<LanguageName>();

		/// <summary>
		/// A property rather than a field, so it is not serialized; only UpdateCulture sets it.
		/// </summary>
		public CultureInfo Culture { get; private set; }


		public string ID => id;

		public string Author => author;

		public string Sprite => sprite;

		public IReadOnlyList<LanguageName> Names => names;

		/// <summary>
		/// The single name is the id itself, stored under the definition's own id, so GetNameIn(ID)
		/// finds it.
		/// </summary>
		public static LocalisationDefinition CreateLocalisationDefinition(string id)
		{
			LocalisationDefinition localisationDefinition = new LocalisationDefinition();
			localisationDefinition.id = id;
			localisationDefinition.author = "Example Studio";
			localisationDefinition.names.Add(LanguageName.CreateLanguageName(id, id));
			return localisationDefinition;
		}

		public override string ToString()
		{
			return
				$"{nameof(LocalisationDefinition)}(id: {id}, author: {author}, sprite: {sprite}, names: {names.ToStringElementWise()})";
		}

		private void UpdateCulture()
		{
			// The comments id gets the current culture; for "de-CH" a matching CultureInfo is
			// built, while an unknown id throws, is logged and falls back to the current culture.
			if (id.Equals(SharedLocaliser.CommentsLanguageID))
			{
				Culture = CultureInfo.CurrentCulture;
				return;
			}
			try
			{
				Culture = new CultureInfo(id);
			}
			catch (Exception exception)
			{
				Culture = CultureInfo.CurrentCulture;
				Debug.LogError(
					$"{nameof(LocalisationDefinition)}.{nameof(UpdateCulture)}: Could not find {nameof(CultureInfo)} for {nameof(id)} \"{id}\": {exception}");
			}
		}

		public void OnBeforeSerialize() { }

		public void OnAfterDeserialize()
		{
			UpdateCulture();
		}

		public bool Equals(LocalisationDefinition other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Names must match in the same order, unlike the files in Localisation.Equals.
			return id == other.id && author == other.author && sprite == other.sprite &&
			       names.SequenceEqual(other.names);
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

			return Equals((LocalisationDefinition) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = id != null ? id.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (author != null ? author.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (sprite != null ? sprite.GetHashCode() : 0);
				// Each name is chained through the 397 multiply, so the hash depends on order,
				// matching SequenceEqual.
				foreach (LanguageName languageName in names)
				{
					hashCode = (hashCode * 397) ^ (languageName != null ? languageName.GetHashCode() : 0);
				}

				return hashCode;
			}
		}
	}
}
