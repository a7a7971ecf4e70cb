/*
 * Base class for the localisation tests. Each test runs in its own temporary folder, made the
 * current directory for the test, so the language files it writes under "Assets/localisation" stay
 * apart from other runs. The helpers build JSON by string formatting: `Language` writes a
 * definition.json and entry files, `Name` and `Entry` make the array items, and `LoadedLocaliser`
 * sets up two languages plus comments and loads a localiser. `Dispose` undoes the directory and
 * culture changes and deletes the folder.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Lorvezo.Localisation;
using UnityEngine;

namespace Lorvezo.Tests.Localisation
{
    /// <summary>
    /// Runs in a fresh working folder whose Assets/localisation the test fills.
    /// </summary>
    public abstract class LocalisationTest : EngineTest
    {
        /// <summary>
        /// Saved at construction so `Dispose` can put the directory back.
        /// </summary>
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// Saved because changing the active language changes `CultureInfo.CurrentCulture`, as
        /// `SharedLocaliserTests` shows.
        /// </summary>
        private readonly CultureInfo previousCulture = CultureInfo.CurrentCulture;
        protected readonly string Root = Directory.CreateTempSubdirectory("lorvezo-").FullName;

        protected LocalisationTest()
        {
            Directory.SetCurrentDirectory(Root);
        }

        /// <summary>
        /// Writes definition.json with the id, an author and the names array, then each given file
        /// with its items as the "entries" array. Values are spliced in unescaped, so they must
        /// already be valid inside a JSON string.
        /// </summary>
        protected static void Language(string id, string names, params (string file, string entries)[] files)
        {
            var folder = Path.Combine("Assets", "localisation", id);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "definition.json"),
                $"{{\"id\": \"{id}\", \"author\": \"Tests\", \"names\": [{names}]}}");
            foreach (var (file, entries) in files)
            {
                File.WriteAllText(Path.Combine(folder, file), $"{{\"entries\": [{entries}]}}");
            }
        }

        /// <summary>
        /// For example, `Name("en", "English")` gives `{"id": "en", "name": "English"}`.
        /// </summary>
        protected static string Name(string id, string name) => $"{{\"id\": \"{id}\", \"name\": \"{name}\"}}";

        /// <summary>
        /// Each line is quoted and the lines are joined with ", ". For example, `Entry("help",
        /// "Ziehe", "und lass los")` gives `{"id": "help", "lines": ["Ziehe", "und lass los"]}`.
        /// </summary>
        protected static string Entry(string id, params string[] lines) =>
            $"{{\"id\": \"{id}\", \"lines\": [{string.Join(", ", lines.Select(l => $"\"{l}\""))}]}}";

        /// <summary>German (the default) and English, each naming both, with a comments folder.</summary>
        protected static SharedLocaliser LoadedLocaliser()
        {
            // German comes first and the tests expect it as the first language and the default.
            // Its "help" entry sits in its own file, and English has no "help" at all.
            Language("de-CH", Name("de-CH", "Deutsch") + ", " + Name("en", "German"),
                ("texts.json", Entry("turns", "Noch {0} Züge") + ", " + Entry("start", "Start")),
                ("help.json", Entry("help", "Ziehe", "und lass los")));
            Language("en", Name("en", "English") + ", " + Name("de-CH", "Englisch"),
                ("texts.json", Entry("turns", "{0} turns left") + ", " + Entry("start", "Start") + ", " + Entry("price", "{0:N2}")));
            // The comments folder uses the same layout, and its entry text becomes the Comment
            // column of the clipboard table.
            Language("comments", Name("comments", "Comments"), ("texts.json", Entry("turns", "Shown on the HUD")));
            return EngineLoop.LoadAsset<SharedLocaliser>(l => l.Load());
        }

        /// <summary>
        /// The working directory is moved out of Root before Root is deleted with everything in it.
        /// </summary>
        public override void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            CultureInfo.CurrentCulture = previousCulture;
            Directory.Delete(Root, true);
            base.Dispose();
        }
    }
}
