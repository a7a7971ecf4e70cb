/*
 * Tests the string extension helpers: conversions between naming cases from words split by spaces,
 * hyphens or underscores, replacement of whitespace, dropping characters an encoding cannot
 * represent, detecting a URL by its scheme, and rejecting null input with ArgumentNullException.
 * None of them needs the engine, so the class does not derive from EngineTest.
 */
using System;
using System.Text;
using Lorvezo.Extensions;
using Xunit;

namespace Lorvezo.Tests.Extensions
{
    public class StringExtensionsTests
    {
        [Fact]
        public void CaseConversionsAcceptSpacesHyphensAndUnderscores()
        {
            // Leading and trailing spaces vanish, each run of mixed delimiters becomes one
            // underscore, and every letter is lowercased.
            Assert.Equal("main_menu_screen", "  Main Menu-Screen ".ToSnake());
            Assert.Equal("main-menu-screen", "Main_Menu Screen".ToKebab());
            Assert.Equal("MAIN_MENU_SCREEN", "main-menu screen".ToScreamingSnake());
            Assert.Equal("MAIN-MENU-SCREEN", "main_menu screen".ToScreamingKebab());
            // The double space yields no empty word, so "main  menu_screen" gives three
            // capitalised words.
            Assert.Equal("MainMenuScreen", "main  menu_screen".ToPascal());
            Assert.Equal("mainMenuScreen", "Main-Menu-Screen".ToCamel());
        }

        [Fact]
        public void PascalAndCamelOfOnlyDelimitersAreEmpty()
        {
            // Input made only of delimiters has no words, so both conversions give an empty
            // string.
            Assert.Equal("", " _-_ ".ToPascal());
            Assert.Equal("", "   ".ToCamel());
        }

        [Fact]
        public void ReplaceWhiteSpaceKeepsTheLength()
        {
            // Each whitespace character, including tab and newline, becomes one '.', so the
            // 7-character input gives 7 characters.
            Assert.Equal("a.b..c.", "a b\t\nc ".ReplaceWhiteSpace('.'));
        }

        [Fact]
        public void CoercionDropsCharactersTheEncodingLacks()
        {
            // The 'é' is dropped, not replaced by a substitute character, which is why "caf" is
            // followed directly by a space.
            Assert.Equal("caf au lait", "café au lait".CoerceToAscii());
            Assert.Equal("café €", "café €".CoerceToEncoding(Encoding.UTF8));
            // Latin-1 can hold 'é' but not '€', so only the euro sign is removed and the trailing
            // space stays.
            Assert.Equal("café ", "café €".CoerceToEncoding(Encoding.Latin1));
        }

        [Fact]
        public void IsUrlLooksForAScheme()
        {
            // A scheme such as "file:" is what makes a URL; a bare host name without one is not.
            Assert.True("file:///tmp/save.json".IsUrl());
            Assert.False("www.example".IsUrl());
        }

        [Fact]
        public void NullInputThrows()
        {
            string none = null;
            Assert.Throws<ArgumentNullException>(() => none.ToSnake());
            Assert.Throws<ArgumentNullException>(() => none.ToKebab());
            Assert.Throws<ArgumentNullException>(() => none.ToScreamingSnake());
            Assert.Throws<ArgumentNullException>(() => none.ToScreamingKebab());
            Assert.Throws<ArgumentNullException>(() => none.ToPascal());
            Assert.Throws<ArgumentNullException>(() => none.ToCamel());
            Assert.Throws<ArgumentNullException>(() => none.ReplaceWhiteSpace('_'));
            Assert.Throws<ArgumentNullException>(() => none.CoerceToAscii());
            Assert.Throws<ArgumentNullException>(() => none.IsUrl());
        }
    }
}
