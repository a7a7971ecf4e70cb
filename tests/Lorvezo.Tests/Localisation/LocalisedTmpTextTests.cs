/*
 * Checks that `LocalisedTmpText` shows its text id through the localiser in a TextMeshPro field.
 * The text is re-formatted when the id or arguments change and when the language switches, but not
 * while the object is inactive.
 */
using Lorvezo.Localisation;
using TMPro;
using UnityEngine;
using Xunit;

namespace Lorvezo.Tests.Localisation
{
    public class LocalisedTmpTextTests : LocalisationTest
    {
        [Fact]
        public void ShowsItsFormattedTextAndFollowsTheLanguage()
        {
            var localiser = LoadedLocaliser();
            var label = Spawn<LocalisedTmpText>(t =>
            {
                Serialized.Set(t, "localiser", localiser);
                Serialized.Set(t, "textField", t.gameObject.AddComponent<TextMeshProUGUI>());
                Serialized.Set(t, "textId", "start");
            });
            Assert.Equal("Start", label.TextField.text);

            label.SetTextId("turns");
            // Setting the arguments formats "Noch {0} Züge" with 4.
            label.SetArgs(4);
            Assert.Equal("Noch 4 Züge", label.TextField.text);

            localiser.SetActiveLocalisation("en");
            Assert.Equal("4 turns left", label.TextField.text);

            // Once the object is inactive, a language switch leaves the old English text in place.
            label.gameObject.SetActive(false);
            localiser.SetActiveLocalisation("de-CH");
            Assert.Equal("4 turns left", label.TextField.text);
        }
    }
}
