/*
 * Holds one language's texts, read from a folder under the shared localisations directory that
 * holds one definition JSON file and any number of entries JSON files. The public constructor
 * reads those files, then RebuildDicts flattens every entry into two lookups keyed by text id: one
 * to the entry's joined text and one to the name of the file it came from. These lookups are not
 * serialized, so OnAfterDeserialize rebuilds them, and edits made through SetText become visible
 * to the indexer, TryGet and ContainsKey only after RebuildDicts runs again. Save writes the
 * definition and every entries file back, and only inside the Unity editor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.JsonUtils;
using UnityEngine;
using Object = UnityEngine.Object;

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
	public class Localisation : ISerializationCallbackReceiver, IEquatable<Localisation>
	{
		private const string DefinitionFileNameBase = "definition";
		public const string JsonExtension = ".json";

		[SerializeField, HideInInspector]
		private LocalisationDefinition definition;

		[SerializeField, HideInInspector]
		private List<LocalisationEntriesFile> entriesFiles = new List<LocalisationEntriesFile>();

		[SerializeField, HideInInspector]
		private string subFolderName;

		/// <summary>
		/// Derived from entriesFiles by RebuildDicts: text id to the entry's lines joined with
		/// Environment.NewLine.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, string> entriesDict = new Dictionary<string, string>();

		/// <summary>
		/// Same keys as entriesDict, mapping each id to the file name of the entry that was kept.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, string> filesDict = new Dictionary<string, string>();

		private const string ArchiveExtension = ".archived";

		public string ID => definition.ID;

		public string Author => definition.Author;

		public string Sprite => definition.Sprite;

		public IReadOnlyList<LanguageName> Names => definition.Names;
		public CultureInfo Culture => definition.Culture;

		/// <summary>
		/// Flattened in file order and still includes duplicate ids that RebuildDicts skips.
		/// </summary>
		public IEnumerable<LocalisationEntry> Entries => entriesFiles.SelectMany(entriesFile => entriesFile.Entries);

		public IReadOnlyList<LocalisationEntriesFile> EntriesFiles => entriesFiles;

		/// <summary>
		/// Throws KeyNotFoundException for an unknown id, so callers such as ExportToClipboard
		/// check ContainsKey first.
		/// </summary>
		public string EntriesFileName(string entryID)
		{
			return filesDict[entryID];
		}

		/// <summary>
		/// For the id "de-CH" this combines "Assets", "localisation" and "de-CH".
		/// </summary>
		public string FolderPath => Path.Combine(SharedLocaliser.LocalisationsDirPath, subFolderName);

		public string this[string textId]
		{
			get
			{
				// A missing id logs an error and yields the id in parentheses, e.g. "menu.title"
				// gives "(menu.title)", so the caller gets a visible placeholder instead of an
				// exception.
				if (entriesDict.ContainsKey(textId))
				{
					return entriesDict[textId];
				}
				Debug.LogError("Localisation \"" + ID + "\" contains no entry with id \"" + textId + "\".");
				return "(" + textId + ")";
			}
		}

		/// <summary>
		/// Creates the folder and an in-memory localisation whose definition id and folder name are
		/// both id; no file is written until Save.
		/// </summary>
		public static Localisation CreateLocalisation(string id)
		{
			Directory.CreateDirectory(Path.Combine(SharedLocaliser.LocalisationsDirPath, id));
			return new Localisation(LocalisationDefinition.CreateLocalisationDefinition(id), id);
		}

		public override string ToString()
		{
			return $"{nameof(Localisation)}({DefinitionFileNameBase}: {definition}, {nameof(entriesFiles)}: {entriesFiles.ToStringElementWise()})";
		}

		/// <summary>
		/// Leaves entriesFiles empty and the dictionaries empty, which matches a localisation with
		/// no entries.
		/// </summary>
		private Localisation(LocalisationDefinition definition, string subFolderName)
		{
			this.definition = definition;
			this.subFolderName = subFolderName;
		}

		private IEnumerable<FileInfo> FindJsonFiles(DirectoryInfo directoryInfo)
		{
			// TopDirectoryOnly, so JSON files in nested folders are not read.
			return directoryInfo.EnumerateFiles("*" + JsonExtension, SearchOption.TopDirectoryOnly);
		}

		private IEnumerable<FileInfo> FindJsonFiles()
		{
			return FindJsonFiles(new DirectoryInfo(FolderPath));
		}

		/// <summary>
		/// Only the last segment of dir is kept; the files are then read from FolderPath, that name
		/// under LocalisationsDirPath.
		/// </summary>
		public Localisation(string dir)
		{
			subFolderName = new DirectoryInfo(dir).Name;
			List<FileInfo> jsonFiles = FindJsonFiles().ToList();
			// Any JSON file whose name contains "definition" counts; SingleOrDefault throws
			// InvalidOperationException when two files match.
			FileInfo definitionFile = jsonFiles.SingleOrDefault(f => f.Name.Contains(DefinitionFileNameBase));
			if (!(definitionFile is null))
			{
				definition = JsonReader.ReadJson<LocalisationDefinition>(definitionFile.FullName);
				// Removed so that every remaining JSON file is read as an entries file.
				jsonFiles.Remove(definitionFile);
			}
			else
			{
				Debug.LogError($"Localisation could not find definition file containing \"{DefinitionFileNameBase}\" in its name in {dir}.");
			}

			foreach (FileInfo entriesFileInfo in jsonFiles)
			{
				var entriesFile = JsonReader.ReadJson<LocalisationEntriesFile>(entriesFileInfo.FullName);
				// The name on disk replaces whatever the JSON held, so Save writes each file back
				// to where it was read from.
				entriesFile.FileName = entriesFileInfo.Name;
				entriesFiles.Add(entriesFile);
			}

			// Built last so the lookups cover every file just loaded.
			RebuildDicts();
		}

		/// <summary>
		/// The null checks cover instances where the non-serialized dictionaries were never
		/// initialised.
		/// </summary>
		public void RebuildDicts()
		{
			if (entriesDict == null)
			{
				entriesDict = new Dictionary<string, string>();
			}
			else
			{
				entriesDict.Clear();
			}

			if (filesDict == null)
			{
				filesDict = new Dictionary<string, string>();
			}
			else
			{
				filesDict.Clear();
			}

			// Files are walked in list order, so for a duplicate id the first occurrence wins;
			// with "a.json" and "b.json" both defining "ok", a.json's text is kept.
			foreach (LocalisationEntriesFile entriesFile in entriesFiles)
			{
				foreach (LocalisationEntry entry in entriesFile.Entries)
				{
					if (entriesDict.ContainsKey(entry.ID))
					{
						Debug.LogError(
							$"Localisation with ID of \"{ID}\" has multiple entries for the ID \"{entry.ID}\":" +
							Environment.NewLine +
							$"  - \"{entriesDict[entry.ID]}\" from {filesDict[entry.ID]}" + Environment.NewLine +
							$"  - \"{entry.GetJoined()}\" from {entriesFile.FileName}" + Environment.NewLine +
							"Keeping the first, discarding the second.");
						continue;
					}

					entriesDict.Add(entry.ID, entry.GetJoined());
					filesDict.Add(entry.ID, entriesFile.FileName);
				}
			}
		}

		public void Save()
		{
			if (!Application.isEditor)
			{
				Debug.LogError("Cannot save localisation outside of Editor!");
				return;
			}

			// JsonUtility runs OnBeforeSerialize, so each entries file is written sorted and
			// de-duplicated.
			File.WriteAllText(Path.Combine(FolderPath, DefinitionFileNameBase + JsonExtension), JsonUtility.ToJson(definition, true));
			// Each file goes to FolderPath under its FileName; a file no longer in the list is
			// left on disk untouched.
			foreach (LocalisationEntriesFile entriesFile in entriesFiles)
			{
				File.WriteAllText(Path.Combine(FolderPath, entriesFile.FileName), JsonUtility.ToJson(entriesFile, true));
			}
		}

		/// <summary>
		/// Writes a text back into the entry with this id; without one, the entry is added to the
		/// entries file of that name, which is created when missing. RebuildDicts must run after.
		/// </summary>
		public void SetText(string textId, string fileName, string text)
		{
			// Searches every file, so an existing entry is updated where it lives and fileName is
			// then ignored.
			LocalisationEntry entry = Entries.FirstOrDefault(e => e.ID.Equals(textId));
			if (!(entry is null))
			{
				entry.SetJoined(text);
				return;
			}

			LocalisationEntriesFile entriesFile = entriesFiles.FirstOrDefault(f => f.FileName.Equals(fileName));
			if (entriesFile is null)
			{
				entriesFile = LocalisationEntriesFile.CreateLocalisationEntriesFile(fileName);
				entriesFiles.Add(entriesFile);
			}

			entriesFile.AddEntry(new LocalisationEntry(textId, text));
		}

		public void OnBeforeSerialize()
		{
			
		}

		public void OnAfterDeserialize()
		{
			// Unity does not restore the non-serialized lookups, so they are rebuilt from the
			// deserialized files.
			RebuildDicts();
		}

		public string GetNameIn(string languageId)
		{
			if (TryGetNameIn(languageId, out var name))
				return name;
			// Falls back to the first name; First throws InvalidOperationException when Names is
			// empty.
			return Names.Select(d => d.Name).First();
		}

		public bool TryGetNameIn(string languageId, out string name)
		{
			// Ordinal, case-sensitive match; SingleOrDefault throws when two names share the
			// language id.
			LanguageName languageName = definition.Names.SingleOrDefault(n => n.ID.Equals(languageId));
			if (languageName != null)
			{
				name = languageName.Name;
				return true;
			}

			name = string.Empty;
			return false;
		}

		public bool ContainsKey(string textId)
		{
			return entriesDict.ContainsKey(textId);
		}

		public bool TryGet(string textId, out string localisation)
		{
			// Unlike the indexer, a miss here neither logs nor substitutes a placeholder.
			return entriesDict.TryGetValue(textId, out localisation);
		}

		public bool Equals(Localisation other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// The lookups are not compared, since they are derived from entriesFiles.
			return Equals(definition, other.definition) && entriesFiles.SetEquals(other.entriesFiles) &&
			       subFolderName == other.subFolderName;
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

			// Exact type check, so an instance of a derived type never equals a base instance.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((Localisation) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// unchecked lets the multiply by 397 wrap on overflow. The definition, then the
				// files added up, each once and in any order, as Equals compares them as a set,
				// then the folder name.
				int hashCode = definition != null ? definition.GetHashCode() : 0;
				foreach (LocalisationEntriesFile entriesFile in entriesFiles.Distinct())
				{
					hashCode += entriesFile != null ? entriesFile.GetHashCode() : 0;
				}

				hashCode = (hashCode * 397) ^ (subFolderName != null ? subFolderName.GetHashCode() : 0);

				return hashCode;
			}
		}
	}
}
