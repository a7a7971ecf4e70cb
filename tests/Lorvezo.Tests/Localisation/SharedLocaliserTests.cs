/*
 * Checks `SharedLocaliser` as built by `LoadedLocaliser`: loading languages without the comments
 * folder, switching the active language and its event, finding a language by its own name, lookups
 * in the active or a named language, and the errors logged for missing keys, bad formats and
 * validation.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Lorvezo.Tests.Localisation
{
    public class SharedLocaliserTests : LocalisationTest
    {
        [Fact]
        public void LoadReadsEveryLanguageButCommentsAndActivatesTheDefault()
        {
            var localiser = LoadedLocaliser();

            Assert.Equal(new[] { "de-CH", "en" }, localiser.Localisations.Select(l => l.ID));
            Assert.Equal("de-CH", localiser.DefaultLocalisation.ID);
            Assert.Same(localiser.DefaultLocalisation, localiser.ActiveLocalisation);
            // `GetFormat` without a language uses the active German text, turning "Noch {0} Züge"
            // with 3 into "Noch 3 Züge".
            Assert.Equal("Noch 3 Züge", localiser.GetFormat("turns", 3));
        }

        [Fact]
        public void SetActiveLocalisationChangesTheCultureAndTellsOnce()
        {
            var localiser = LoadedLocaliser();
            var heard = new List<string>();
            localiser.OnLanguageChanged += l => heard.Add(l.ID);

            localiser.SetActiveLocalisation("en");
            // A repeat switch to the current language raises no event, switching back by object
            // raises one, and the unknown "fr" raises none. It leaves German and its culture in
            // place and logs a message naming "fr".
            localiser.SetActiveLocalisation("en");
            localiser.SetActiveLocalisation(localiser.Localisations[0]);
            localiser.SetActiveLocalisation("fr");

            Assert.Equal(new[] { "en", "de-CH" }, heard);
            Assert.Equal("de-CH", CultureInfo.CurrentCulture.Name);
            Assert.Contains(Logs, l => l.message.Contains("fr"));
        }

        [Fact]
        public void ALanguageIsFoundByItsOwnName()
        {
            var localiser = LoadedLocaliser();

            // Only a language's own name matches: "English" finds en, but "German" is just en's
            // name for de-CH, so it fails and en stays active.
            Assert.True(localiser.TrySetActiveLocalisationByName("English"));
            Assert.Equal("en", localiser.ActiveLocalisation.ID);
            Assert.False(localiser.TrySetActiveLocalisationByName("German"));
            Assert.Equal("en", localiser.ActiveLocalisation.ID);
        }

        [Fact]
        public void LookupsInTheActiveOrANamedLanguage()
        {
            var localiser = LoadedLocaliser();

            Assert.True(localiser.Has("help"));
            // `Has` without a language checks the active German, which has no "price"; an unknown
            // language also gives false.
            Assert.False(localiser.Has("price"));
            Assert.True(localiser.Has("price", "en"));
            Assert.False(localiser.Has("price", "fr"));
            Assert.Equal("{0} turns left", localiser.Get("turns", "en"));
            // Formatted with English rules, 1234.5 under "{0:N2}" becomes "1,234.50".
            Assert.Equal("1,234.50", localiser.GetFormat("price", "en", 1234.5));
        }

        [Fact]
        public void AMissingKeyOrAFormatErrorIsLoggedAndShowsWhatItCan()
        {
            var localiser = LoadedLocaliser();

            // A missing key comes back as the key in parentheses. "{0}" formatted with no
            // arguments is a format error and returns the raw text. Each case logs one error, in
            // that order.
            Assert.Equal("(price)", localiser.Get("price"));
            Assert.Equal("Noch {0} Züge", localiser.GetFormat("turns"));

            Assert.Equal(2, Errors().Count());
            Assert.Contains("Could not find key \"price\" in Localisation \"Deutsch\"", Errors().First());
            Assert.Contains("caused a format error", Errors().Last());
        }

        [Fact]
        public void ValidateKeyNamesEachLanguageWithoutIt()
        {
            var localiser = LoadedLocaliser();

            // "start" is in both languages and logs nothing. "help" is missing only in en, so just
            // that one error is logged.
            localiser.ValidateKey("start");
            localiser.ValidateKey("help");

            Assert.Equal(new[] { "Localisation \"en\" does not contain an entry with the id \"help\"" }, Errors());
        }
    }
}
