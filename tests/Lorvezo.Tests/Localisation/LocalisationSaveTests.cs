/*
 * Checks how language folders and the shared localiser write themselves to disk and to the
 * clipboard. Each test runs in the temporary working folder from `LocalisationTest`, so the
 * relative "Assets/localisation" paths point there. The constructor turns on
 * `Application.isEditor`, since saving is refused otherwise, and `Dispose` turns it off before the
 * base class restores the folder and culture.
 */
using System.IO;
using System.Linq;
using Lorvezo.Localisation;
using UnityEngine;
using Xunit;
using LanguageFolder = Lorvezo.Localisation.Localisation;

namespace Lorvezo.Tests.Localisation
{
    public class LocalisationSaveTests : LocalisationTest
    {
        public LocalisationSaveTests() => Application.isEditor = true;

        public override void Dispose()
        {
            Application.isEditor = false;
            base.Dispose();
        }

        [Fact]
        public void ANewLanguageIsScaffoldedByItsId()
        {
            // A freshly created language reloads with its id, its own name equal to that id, and
            // no entries.
            LanguageFolder.CreateLocalisation("fr").Save();

            var french = new LanguageFolder(Path.Combine("Assets", "localisation", "fr"));
            Assert.Equal("fr", french.ID);
            Assert.Equal("fr", french.GetNameIn("fr"));
            Assert.Empty(french.Entries);
        }

        [Fact]
        public void SaveWritesSortedDeduplicatedFilesThatLoadBackEqual()
        {
            // The entries are unsorted and "b" appears twice. After saving, the reload lists "a"
            // then "b" once each and compares equal to the folder it was saved from.
            Language("en", Name("en", "English"),
                ("texts.json", Entry("b", "Second") + ", " + Entry("a", "First") + ", " + Entry("b", "Second")));
            var folder = Path.Combine("Assets", "localisation", "en");
            var english = new LanguageFolder(folder);

            english.Save();

            var saved = new LanguageFolder(folder);
            Assert.Equal(new[] { "a", "b" }, saved.Entries.Select(e => e.ID));
            Assert.Equal(english, saved);
        }

        [Fact]
        public void TheGamesLocaliserSavesEveryLanguageAndItsComments()
        {
            // Copies the language files from the test output folder into the working folder. Each
            // copy is stamped with the year 2000, so a later year proves it was rewritten.
            var shipped = Path.Combine(System.AppContext.BaseDirectory, "Assets", "localisation");
            foreach (var file in Directory.GetFiles(shipped, "*.json", SearchOption.AllDirectories))
            {
                var copy = Path.Combine("Assets", "localisation", Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
                File.SetLastWriteTimeUtc(copy, new System.DateTime(2000, 1, 1));
            }
            var localiser = EngineLoop.LoadAsset<SharedLocaliser>(l => l.Load());

            localiser.Save();

            // The comments folder is not listed as a language, but its files are still among those
            // written, and every written file has a newer time.
            Assert.Equal(new[] { "de-CH", "en" }, localiser.Localisations.Select(l => l.ID));
            var written = Directory.GetFiles(Path.Combine("Assets", "localisation"), "*.json", SearchOption.AllDirectories);
            Assert.Contains(written, f => f.Contains("comments"));
            Assert.All(written, f => Assert.True(File.GetLastWriteTimeUtc(f).Year > 2000, f));
        }

        [Fact]
        public void SaveIsRefusedOutsideTheEditor()
        {
            // With the editor flag off, the "fr" folder exists but holds no file, and only the
            // refusal message is logged.
            Application.isEditor = false;

            LanguageFolder.CreateLocalisation("fr").Save();

            Assert.Empty(Directory.GetFiles(Path.Combine("Assets", "localisation", "fr")));
            Assert.Equal(new[] { "Cannot save localisation outside of Editor!" }, Errors());
        }

        [Fact]
        public void TheClipboardTableRoundTripsChangedTexts()
        {
            var localiser = LoadedLocaliser();
            localiser.ExportToClipboard();
            // The clipboard holds a tab-separated table, one row per line. The header names, for
            // each language, the entry's file, its original text and its new text.
            var table = GUIUtility.systemCopyBuffer.Split('\n');
            Assert.Equal("Localisation ID\tComment\tLocalisation File Deutsch\tLocalisation File English\t" +
                         "Original Localisation Text Deutsch\tNew Localisation Text Deutsch\t" +
                         "Original Localisation Text English\tNew Localisation Text English", table[0]);
            Assert.Contains("turns\tShown on the HUD\ttexts.json\ttexts.json\tNoch {0} Züge\tNoch {0} Züge\t{0} turns left\t{0} turns left", table);

            // Changes German's new text for "turns" and fills in the empty English new cell of the
            // "help" row. That German cell is quoted because it holds a line break.
            GUIUtility.systemCopyBuffer = GUIUtility.systemCopyBuffer
                .Replace("\tNoch {0} Züge\tNoch {0} Züge\t", "\tNoch {0} Züge\tNur noch {0} Züge\t")
                .Replace("\"Ziehe\nund lass los\"\t\t", "\"Ziehe\nund lass los\"\t\t\"Drag\nand drop\"");
            localiser.ImportFromClipboard();

            // The import applied both edits: German, the active language, formats the new text,
            // English "turns" is unchanged, and English gains "help" in help.json.
            Assert.Equal("Nur noch 2 Züge", localiser.GetFormat("turns", 2));
            Assert.Equal("{0} turns left", localiser.Get("turns", "en"));
            Assert.Equal("Drag\nand drop", localiser.Get("help", "en"));
            Assert.Equal("help.json", localiser.Localisations[1].EntriesFileName("help"));
        }
    }
}
