/*
 * Loads or unloads a list of scenes additively on request. Load only loads scenes not already
 * loaded, using the non-async LoadScene. Unload starts an async unload for each listed scene that
 * is loaded. OnValidate warns on an empty list and logs an error for names that no build scene
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    public class LoadUnloadScenes : MonoBehaviour
    {
        [SerializeField] protected List<string> sceneNames = new List<string>();

        public void Load()
        {
            sceneNames.ForEach(s =>
            {
                if (!SceneManager.GetSceneByName(s).isLoaded) 
                    SceneManager.LoadScene(s, LoadSceneMode.Additive);
            });
        }

        public void Unload()
        {
            sceneNames.ForEach(s =>
            {
                if (SceneManager.GetSceneByName(s).isLoaded) 
                    SceneManager.UnloadSceneAsync(s);
            });
        }

        void OnValidate()
        {
            if (sceneNames.Count == 0)
                Debug.LogWarning($"LoadUnloadScene on {transform.GetPath()} has {nameof(sceneNames)}.Count == 0, making the component obsolete. Consider removing it.");

            // Names are matched against build scene paths by file name, e.g. "Menu" matches
            // "Assets/Scenes/Menu.unity" but not "Assets/Scenes/MainMenu.unity". Whatever remains
            // is not in the build.
            var nonExistentScenes = sceneNames.Select(s => s + ".unity").ToList();
            // Each build scene path removes every name it ends with. For names "Menu" and "Shop"
            // and a build holding only Menu, "Shop.unity" is left.
            for (var i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                var scenePath = SceneUtility.GetScenePathByBuildIndex(i);
                nonExistentScenes.RemoveAll(s => scenePath.EndsWith("/" + s));
            }

            // Any leftover names, duplicates included, are reported together in a single error.
            if (nonExistentScenes.Any())
                Debug.LogError($"LoadUnloadScene on {transform.GetPath()} has {nameof(sceneNames)} '{nonExistentScenes.ToStringElementWise()}', which are not part of the build. Fix this.");
        }
    }
}
