/*
 * Feeds arguments from a subclass into a localised text component. Reload passes them through
 * SetArgs, while Reset skips the localiser and writes an empty string straight into the text
 * field.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using UnityEngine;

using LocalisedTmpText = Lorvezo.Localisation.LocalisedTmpText;

namespace Lorvezo.UIUtils
{
    [RequireComponent(typeof(Localisation.LocalisedTmpText))]
    public abstract class AbstractLocalisedTmpTextArgsProvider : AReloadable
    {
        [SerializeField] [NonNull] LocalisedTmpText text;

        protected abstract object[] GetArguments();

        public override void Reload()
        {
            text.SetArgs(GetArguments());
        }

        public override void Reset()
        {
            text.TextField.text = string.Empty;
        }
    }
}
