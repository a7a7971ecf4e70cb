using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Lorvezo.Extensions;
using UnityEngine;

namespace Lorvezo.Localisation
{
	/// <summary>
	/// Asset that holds every localisation and tracks the default and the active one.
	/// </summary>
	[CreateAssetMenu(fileName = "SharedLocaliser", menuName = "Lorvezo/Localisation/SharedLocaliser")]
	public class SharedLocaliser : ScriptableObject
	{
		/// <summary>
		/// Raised only by SetActiveLocalisation on a real change, never for the initial assignment
		/// in OnEnable.
		/// </summary>
		public event Action<Localisation> OnLanguageChanged;

		private const string LocalisationsDirName = "localisation";

		/// <summary>
		/// Initial defaultLanguageId. Also the id of the localisation generated when the folder has
		/// no sub folders.
		/// </summary>
		private const string StaticDefaultLanguageID = "de-CH";
		/// <summary>
		/// LocalisationDefinition.UpdateCulture gives this id no culture of its own.
		/// </summary>
		public const string CommentsLanguageID = "comments";

		[SerializeField, Header("Settings")]
		private string defaultLanguageId = StaticDefaultLanguageID;

		[SerializeField, HideInInspector]
		private List<Localisation> localisations = new List<Localisation>();

		[SerializeField, HideInInspector]
		private Localisation commentsLocalisation;

		/// <summary>
		/// Not serialized; OnEnable recomputes both from defaultLanguageId.
		/// </summary>
		[NonSerialized]
		private Localisation activeLocalisation;
		[NonSerialized]
		private Localisation defaultLocalisation;

		public bool AutoInit { get; private set; } = true;

		public Localisation ActiveLocalisation => activeLocalisation;

		public Localisation DefaultLocalisation => defaultLocalisation;

		public System.Collections.ObjectModel.ReadOnlyCollection<Localisation> Localisations
			=> localisations.AsReadOnly();

		/// <summary>
		/// Relative path, resolved against the process working directory.
		/// </summary>
		public static string LocalisationsDirPath => Path.Combine("Assets", LocalisationsDirName);

		private IEnumerable<string> AllIDs =>
			localisations.SelectMany(l => l.Entries.Select(e => e.ID)).Distinct();

		[ContextMenu("UpdateDefaultLocalisation")]
		public void UpdateDefaultLocalisation()
		{
			// Null when no id matches; SingleOrDefault throws when two localisations share the id.
			defaultLocalisation = localisations.SingleOrDefault(l => l.ID.Equals(defaultLanguageId));

			if (defaultLocalisation is null)
			{
				Debug.LogError($"Could not find default localisation with id {defaultLanguageId}.");
			}
		}

		[ContextMenu("ToggleAutoInit")]
		public void ToggleAutoInit()
		{
			AutoInit = !AutoInit;
		}

		private void OnEnable()
		{
			UpdateDefaultLocalisation();
			// Assigned directly, so OnLanguageChanged is not raised and CultureInfo.CurrentCulture
			// stays as it was. Null when the default was not found.
			activeLocalisation = defaultLocalisation;
		}

		private void OnDisable() { }

		/// <param name="selectedName">
		/// The localisation name to compare.
		/// Must be an exact match, considers capitalisation.
		/// </param>
		/// <returns>
		/// True if the localisation was found and is now active. Otherwise false.
		/// </returns>
		public bool TrySetActiveLocalisationByName(string selectedName)
		{
			// Each localisation is matched by its name in its own language, with GetNameIn falling
			// back to its first name. Two equal names make SingleOrDefault throw.
			Localisation localisation =
				localisations.SingleOrDefault(l => l.GetNameIn(l.ID).Equals(selectedName));
			if (localisation is null)
			{
				Debug.LogError($"Could not find localisation with name {selectedName} for itself.");
				return false;
			}

			SetActiveLocalisation(localisation);
			return true;
		}

		public void SetActiveLocalisation(string localisationId)
		{
			// Same id as the active one: return early, without lookup or event.
			if (activeLocalisation != null && activeLocalisation.ID.Equals(localisationId))
				return;

			Localisation localisation =
				localisations.SingleOrDefault(l => l.ID.Equals(localisationId));
			if (localisation is null)
			{
				Debug.LogWarning(
					$"Cannot set the active language to {localisationId} because the corresponding localisation does not exist");
				return;
			}

			SetActiveLocalisation(localisation);
		}

		public void SetActiveLocalisation(Localisation localisation)
		{
			if (localisation is null)
			{
				throw new ArgumentNullException(nameof(localisation));
			}

			// Equals compares content, so a distinct but equal instance is not treated as a
			// change.
			if (activeLocalisation != null && activeLocalisation.Equals(localisation))
				return;

			activeLocalisation = localisation;
			// Set before the event so handlers already format with the new culture. A null Culture
			// leaves the current culture unchanged.
			CultureInfo.CurrentCulture = activeLocalisation.Culture ?? CultureInfo.CurrentCulture;
			OnLanguageChanged?.Invoke(activeLocalisation);
		}

		/// <summary>
		/// Checks if the active localisation contains the key.
		/// </summary>
		/// <param name="textId">
		/// The localisation's key.
		/// </param>
		/// <returns>
		/// True if the active localisation contains the key. False if it doesn't.
		/// </returns>
		public bool Has(string textId)
		{
			return Has(textId, activeLocalisation);
		}

		/// <summary>
		/// Checks if the specified language contains the key.
		/// </summary>
		/// <param name="textId">
		/// The localisation's key.
		/// </param>
		/// <param name="languageId">
		/// The id of the language in which to search for the key.
		/// </param>
		/// <returns>
		/// True if the specified localisation contains the key. False if it doesn't.
		/// </returns>
		public bool Has(string textId, string languageId)
		{
			// An unknown language id gives null, so this returns false instead of throwing.
			return Has(textId, localisations.SingleOrDefault(l => l.ID.Equals(languageId)));
		}

		/// <summary>
		/// Checks if the specified language contains the key.
		/// </summary>
		/// <param name="textId">
		/// The localisation's key.
		/// </param>
		/// <param name="localisation">
		/// The localisation
		/// </param>
		/// <returns>
		/// True if the specified localisation contains the key. False if it doesn't.
		/// </returns>
		public bool Has(string textId, Localisation localisation)
		{
			return localisation?.ContainsKey(textId) ?? false;
		}

		/// <summary>
		/// Checks only the localisations list, not commentsLocalisation. Logs one error per
		/// localisation missing the key.
		/// </summary>
		public void ValidateKey(string textId)
		{
			foreach (var localisation in localisations)
			{
				if (!localisation.ContainsKey(textId))
				{
					Debug.LogError(
						$"Localisation \"{localisation.ID}\" does not contain an entry with the id \"{textId}\"");
				}
			}
		}

		/// <summary>
		/// Gets the localised value for the provided key in the active language.
		/// </summary>
		/// <param name="textId">
		/// The key for the localisation.
		/// </param>
		/// <returns>
		/// The localised value for the specified key in the active language.
		/// </returns>
		public string Get(string textId)
		{
			return Get(textId, activeLocalisation);
		}

		/// <summary>
		/// Gets the localised value for the provided key in the specified language.
		/// </summary>
		/// <param name="textId">
		/// The key for the localisation.
		/// </param>
		/// <param name="languageId">
		/// The unique id of the language to get.
		/// </param>
		/// <returns>
		/// The localised value for the specified key in the specified language.
		/// </returns>
		public string Get(string textId, string languageId)
		{
			// An unknown language id passes null on, which the overload below rejects with
			// ArgumentNullException.
			return Get(textId, localisations.SingleOrDefault(l => l.ID.Equals(languageId)));
		}

		/// <summary>
		/// Gets the localised value for the provided key in the specified language.
		/// </summary>
		/// <param name="textId">
		/// The key for the localisation.
		/// </param>
		/// <param name="localisation">
		/// The localisation.
		/// </param>
		/// <returns>
		/// The localised value for the specified key in the specified language.
		/// </returns>
		public string Get(string textId, Localisation localisation)
		{
			if (localisation is null)
			{
				throw new ArgumentNullException(nameof(localisation));
			}

			if (!localisation.ContainsKey(textId))
			{
				// The message names the localisation in the active language, so activeLocalisation
				// must be set. A missing key gives "(id)", as the indexer does.
				Debug.LogError(
					$"Could not find key \"{textId}\" in Localisation \"{localisation.GetNameIn(activeLocalisation.ID)}\".");
				return "(" + textId + ")";
			}

			string value = localisation[textId];
			// Empty text is still returned; it is only logged at info level.
			if (string.IsNullOrEmpty(value))
			{
				Debug.Log(
					$"The entry for key \"{textId}\" in Localisation \"{localisation.GetNameIn(activeLocalisation.ID)}\" is empty. Consider adding localised text for that key.");
			}

			return value;
		}

		/// <summary>
		/// Gets the localised value for the provided key in the active language with string.Format applied with the localisation's provided culture.
		/// </summary>
		/// <param name="textId">
		/// The key for the localisation.
		/// </param>
		/// <param name="args">
		/// The arguments to format the string with.
		/// </param>
		/// <returns>
		/// The localised and formatted value for the specified key in the active language.
		/// </returns>
		public string GetFormat(string textId, params object[] args)
		{
			return GetFormat(textId, activeLocalisation, args);
		}

		/// <summary>
		/// Gets the localised value for the provided key in the specified language with string.Format applied with the localisation's provided culture.
		/// </summary>
		/// <param name="textId">
		/// The key for the localisation.
		/// </param>
		/// <param name="languageId">
		/// The unique id of the language to get.
		/// </param>
		/// <param name="args">
		/// The arguments to format the string with.
		/// </param>
		/// <returns>
		/// The localised and formatted value for the specified key in the specified language.
		/// </returns>
		public string GetFormat(string textId, string languageId, params object[] args)
		{
			return GetFormat(textId, localisations.SingleOrDefault(l => l.ID.Equals(languageId)), args);
		}

		/// <summary>
		/// Gets the localised value for the provided key in the specified language with string.Format applied with the localisation's provided culture.
		/// </summary>
		/// <param name="textId">
		/// The key for the localisation.
		/// </param>
		/// <param name="localisation">
		/// The localisation
		/// </param>
		/// <param name="args">
		/// The arguments to format the string with.
		/// </param>
		/// <returns>
		/// The localised and formatted value for the specified key in the specified language.
		/// </returns>
		public string GetFormat(string textId, Localisation localisation, params object[] args)
		{
			// A missing key yields "(id)", which then goes through string.Format as well.
			var result = Get(textId, localisation);
			try
			{
				// Uses the localisation's culture rather than CurrentCulture, so the same
				// arguments can format differently per language. The replacement runs after
				// formatting, so it also covers characters coming from the arguments.
				return string.Format(localisation.Culture ?? CultureInfo.CurrentCulture, result, args)
					.Replace("\u066A", "%");
			}
			catch (FormatException e)
			{
				// E.g. "{1}" with a single argument. The error is logged and the unformatted text
				// returned.
				string argsString = string.Join(", ", args);

				Debug.LogError(
					$"The entry for key \"{textId}\" in Localisation \"{localisation.GetNameIn(activeLocalisation.ID)}\" caused a format error: check the format string '{result}' or arguments [{argsString}] ({e})");
				return result;
			}
		}

		/// <summary>
		/// After creating the folder the watcher is rebuilt. InitWatcher calls back here, but the
		/// folder now exists, so there is no recursion; called from InitWatcher, the watcher built
		/// here is then replaced there.
		/// </summary>
		private static void EnsureLocalisationDirExists()
		{
			if (!Directory.Exists(LocalisationsDirPath))
			{
				Debug.Log($"SharedLocaliser.InitWatcher: Creating the localisation folder at {LocalisationsDirPath}");
				Directory.CreateDirectory(LocalisationsDirPath);
				InitWatcher();
			}
		}

		/// <summary>
		/// Counts sub folders, not JSON files, so an empty language folder is enough to skip
		/// generation.
		/// </summary>
		private static void EnsureDefaultLocalisationsExists()
		{
			if (FindLocalisationFolders().Count != 0)
			{
				return;
			}

			Debug.Log("SharedLocaliser.InitWatcher: Generating default localisation because no localisations where found.");
			Localisation.CreateLocalisation(StaticDefaultLanguageID).Save();
		}

		/// <summary>
		/// A failed enumeration is logged and gives an empty list, which makes
		/// EnsureDefaultLocalisationsExists generate the default.
		/// </summary>
		private static List<string> FindLocalisationFolders()
		{
			EnsureLocalisationDirExists();

			List<string> result = new List<string>();
			try
			{
				result = Directory.EnumerateDirectories(LocalisationsDirPath)
					.ToList();
			}
			catch (Exception ex)
			{
				Debug.LogError(
					$"SharedLocaliser could not Directory.EnumerateDirectories({LocalisationsDirPath}, \"*\", SearchOption.TopDirectoryOnly):");
				Debug.LogException(ex);
			}

			return result;
		}

		[ContextMenu("Manually Reload Localisations")]
		public void LoadContextMenu()
		{
			Load();
		}

		/// <summary>
		/// Reads one localisation per folder, the comments folder apart, then picks the default;
		/// the active language stays when it is still there.
		/// </summary>
		public void Load(bool saveAsset = true)
		{
			InitWatcher();
			localisations.Clear();
			commentsLocalisation = null;
			foreach (string folder in FindLocalisationFolders().OrderBy(f => f, StringComparer.Ordinal))
			{
				var localisation = new Localisation(folder);
				if (new DirectoryInfo(folder).Name.Equals(CommentsLanguageID))
				{
					commentsLocalisation = localisation;
				}
				else
				{
					localisations.Add(localisation);
				}
			}

			UpdateDefaultLocalisation();
			activeLocalisation = localisations.SingleOrDefault(l => l.ID.Equals(activeLocalisation?.ID)) ?? defaultLocalisation;
		}

		[ContextMenu("Sort & Deduplicate & Save Localisations")]
		public void Save()
		{
			// Events are off while saving so the asset's own writes do not flag the sources as
			// changed.
			_watcher.EnableRaisingEvents = false;
			foreach (var localisation in localisations)
			{
				localisation.Save();
			}
			commentsLocalisation.Save();
			_watcher.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Static, so one watcher is shared by every SharedLocaliser.
		/// </summary>
		private static FileSystemWatcher _watcher;
		/// <summary>
		/// FileSystemWatcher raises events on a thread-pool thread, so the handler only sets this
		/// flag and touches no Unity object.
		/// </summary>
		private static bool _sourcesChanged;
		private static double _initRequired;

		private static void InitWatcher()
		{
			// The old watcher is stopped and disposed first so events are not raised twice.
			if (_watcher != null)
			{
				_watcher.EnableRaisingEvents = false;
				_watcher.Dispose();
			}

			EnsureLocalisationDirExists();
			EnsureDefaultLocalisationsExists();
			// Where the folder had to be created above, a watcher was built there already; it is
			// disposed before it is replaced.
			_watcher?.Dispose();

			// Subdirectories are included because each language has its own folder. LastWrite
			// catches edits made in place.
			_watcher = new FileSystemWatcher
			{
				Path = LocalisationsDirPath,
				IncludeSubdirectories = true,
				NotifyFilter = NotifyFilters.FileName |
				               NotifyFilters.DirectoryName |
				               NotifyFilters.LastWrite,
			};

			_watcher.Changed += OnLocalisationsChangedOnDisk;
			_watcher.Created += OnLocalisationsChangedOnDisk;
			_watcher.Deleted += OnLocalisationsChangedOnDisk;
			_watcher.Renamed += OnLocalisationsChangedOnDisk;
			_watcher.EnableRaisingEvents = true;
		}

		private static void OnLocalisationsChangedOnDisk(object sender, FileSystemEventArgs e)
		{
			// A deleted folder no longer exists and so counts only through the extension test. The
			// extension match is case-sensitive.
			if (Directory.Exists(e.FullPath) || new FileInfo(e.FullPath).Extension.Equals(Localisation.JsonExtension))
			{
				_sourcesChanged = true;
			}
		}

		[ContextMenu("Init")]
		private void Init()
		{
			Load(false);
			Save();
		}

		/// <summary>
		/// Header row: 2 fixed columns, one file column per localisation, then two text columns per
		/// localisation; two localisations give 2 + 2 + 4 = 8 columns. Aggregate throws on an empty
		/// list.
		/// </summary>
		private string GetExportTitles()
		{
			return "Localisation ID" + ExportDelimiter +
			       "Comment" + ExportDelimiter +
			       localisations.Select(l => "Localisation File " + l.GetNameIn(l.ID)).Aggregate((s1, s2) => s1 + ExportDelimiter + s2) + ExportDelimiter +
			       localisations.Select(l => "Original Localisation Text " + l.GetNameIn(l.ID) + ExportDelimiter + "New Localisation Text " + l.GetNameIn(l.ID)).Aggregate((s1, s2) => s1 + ExportDelimiter + s2);
		}

		private const string ExportDelimiter = "\t";

		/// <summary>
		/// One row per text id: id, comment, the file of each localisation, then the text of each
		/// localisation twice, original and new. A cell with a tab, line break or quote is quoted.
		/// </summary>
		public void ExportToClipboard()
		{
			IEnumerable<string> rows = AllIDs.Select(id =>
				new[] { id, commentsLocalisation != null && commentsLocalisation.TryGet(id, out var comment) ? comment : string.Empty }
					.Concat(localisations.Select(l => l.ContainsKey(id) ? l.EntriesFileName(id) : string.Empty))
					.Concat(localisations.SelectMany(l => l.TryGet(id, out var text) ? new[] { text, text } : new[] { string.Empty, string.Empty }))
					.Select(ToExportCell)
					.Aggregate((s1, s2) => s1 + ExportDelimiter + s2));
			GUIUtility.systemCopyBuffer = string.Join("\n", new[] { GetExportTitles() }.Concat(rows));
		}

		/// <summary>
		/// Takes each "new" text that differs from the localisation's text back into its entries;
		/// a missing entry goes into the row's file for that localisation, else the row's first file.
		/// </summary>
		public void ImportFromClipboard()
		{
			foreach (List<string> row in ParseExportTable(GUIUtility.systemCopyBuffer).Skip(1))
			{
				List<string> files = row.Skip(2).Take(localisations.Count).ToList();
				for (int i = 0; i < localisations.Count; i++)
				{
					string newText = row[2 + localisations.Count + 2 * i + 1];
					if (newText.Equals(localisations[i].TryGet(row[0], out var text) ? text : string.Empty))
					{
						continue;
					}

					localisations[i].SetText(row[0], files[i].Length > 0 ? files[i] : files.First(f => f.Length > 0), newText);
				}
			}

			localisations.ForEach(l => l.RebuildDicts());
		}

		private static string ToExportCell(string value)
		{
			return value.IndexOfAny(new[] { '\t', '\n', '\r', '"' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		private static List<List<string>> ParseExportTable(string table)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < table.Length; i++)
			{
				char c = table[i];
				if (quoted)
				{
					if (c != '"')
					{
						cell.Append(c);
					}
					else if (i + 1 < table.Length && table[i + 1] == '"')
					{
						cell.Append(c);
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else if (c == '"' && cell.Length == 0)
				{
					quoted = true;
				}
				else if (c == '\t' || c == '\n' || c == '\r')
				{
					row.Add(cell.ToString());
					cell.Clear();
					if (c != '\t')
					{
						rows.Add(row);
						row = new List<string>();
						i += c == '\r' && i + 1 < table.Length && table[i + 1] == '\n' ? 1 : 0;
					}
				}
				else
				{
					cell.Append(c);
				}
			}

			if (cell.Length > 0 || row.Count > 0)
			{
				row.Add(cell.ToString());
				rows.Add(row);
			}

			return rows;
		}
	}
}
