/*
 * Checks one language folder loaded on its own: names of the language in other languages, entries
 * spread over several lines, and an id repeated across files.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using LanguageFolder = Lorvezo.Localisation.Localisation;

namespace Lorvezo.Tests.Localisation
{
    public class LocalisationTests : LocalisationTest
    {
        [Fact]
        public void NamesOfALanguageInAnotherLanguage()
        {
            var german = LoadedLocaliser().Localisations[0];

            Assert.Equal("German", german.GetNameIn("en"));
            // With no French name, `GetNameIn` falls back to the language's own name, while
            // `TryGetNameIn` reports that none was found.
            Assert.Equal("Deutsch", german.GetNameIn("fr"));
            Assert.False(german.TryGetNameIn("fr", out _));
        }

        [Fact]
        public void AnEntryOfSeveralLinesIsJoined()
        {
            var german = LoadedLocaliser().Localisations[0];

            // Lines are joined with `Environment.NewLine`, and `EntriesFileName` reports the file
            // the entry was read from.
            Assert.Equal("Ziehe" + Environment.NewLine + "und lass los", german["help"]);
            Assert.Equal("help.json", german.EntriesFileName("help"));
        }

        [Fact]
        public void ADuplicateIdKeepsTheFirstAndIsLogged()
        {
            // "start" is defined in both a.json and b.json. The a.json value is kept, and exactly
            // one error is logged.
            Language("en", Name("en", "English"), ("a.json", Entry("start", "Go")), ("b.json", Entry("start", "Begin")));

            var english = new LanguageFolder(Path.Combine("Assets", "localisation", "en"));

            Assert.Equal("Go", english["start"]);
            Assert.Equal("a.json", english.EntriesFileName("start"));
            Assert.Contains("Keeping the first", Errors().Single());
        }
    }
}
