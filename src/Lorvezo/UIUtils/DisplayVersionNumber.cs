/*
 * Shows the project's internal build number by passing it as the argument to a localised text in
 * Start. ExecuteInEditMode makes Start run in the editor too.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.Projects.Runtime;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    [ExecuteInEditMode]
    public class DisplayVersionNumber : MonoBehaviour
    {
        [SerializeField, NonNull] LocalisedTmpText text;
        [SerializeField, NonNull] LorvezoProjectSettings lorvezoProjectSettings;

        void Start()
        {
            text.SetArgs(lorvezoProjectSettings.InternalBuildNumber);
        }
    }
}
