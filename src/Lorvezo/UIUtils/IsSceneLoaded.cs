/*
 * Sets shared booleans from which scenes are loaded. Reload makes each entry's flag true when any
 * of its named scenes is loaded, so an entry with no names gets false. Reset sets every flag to
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    [Serializable]
    public class IsSceneLoadedEntry
    {
        public SharedBoolean sharedBoolean;
        public List<string> sceneNames;
    }

    public class IsSceneLoaded : AReloadable
    {
        [SerializeField] List<IsSceneLoadedEntry> entries = new List<IsSceneLoadedEntry>();

        public override void Reload()
        {
            entries.ForEach(e =>
            {
                e.sharedBoolean.Value = e.sceneNames.Any(sceneName => SceneManager.GetSceneByName(sceneName).isLoaded);
            });
        }

        public override void Reset()
        {
            entries.ForEach(e => e.sharedBoolean.Value = false);
        }
    }
}
