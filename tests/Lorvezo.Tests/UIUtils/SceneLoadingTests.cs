/*
 * Tests the scene loading components against a scene manager on which the menu, level and HUD
 * scenes are registered, each creating a named root object. Each component is spawned with its
 * serialized fields set, then driven at start, by entering and exiting a shared finite state, or
 * by calling its methods. Loads and unloads settle over a few frames, so each step runs frames
 * before checking which scenes are loaded and how many. Scene counts include the one scene open
 * before the test.
 */
using System.Collections.Generic;
using Lorvezo.Primitives.Variables;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using State = Lorvezo.FiniteState.FiniteState;

namespace Lorvezo.Tests.UIUtils
{
#pragma warning disable CS0618 // LoadUnloadSceneWithFiniteState is deprecated but still used by scenes.
    public class SceneLoadingTests : EngineTest
    {
        /// <summary>
        /// One state shared by all components in a test; entering and exiting it triggers their
        /// loads and unloads.
        /// </summary>
        private readonly State state = ScriptableObject.CreateInstance<State>();

        public SceneLoadingTests()
        {
            foreach (var scene in new[] { "Menu", "Level", "Hud" }) SceneManager.RegisterScene(scene, () => new GameObject(scene + " Root"));
        }

        private static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        [Fact]
        public void LoadSceneLoadsItsSceneOnceAtStart()
        {
            // Two components load the same scene, and the count of 2 shows that the second did not
            // add another copy.
            Spawn<LoadScene>(l => Serialized.Set(l, "sceneName", "Level"));
            EngineLoop.Frames(2);
            Spawn<LoadScene>(l => Serialized.Set(l, "sceneName", "Level"));
            EngineLoop.Frames(2);

            Assert.True(Loaded("Level"));
            Assert.Equal(2, SceneManager.sceneCount);
        }

        [Fact]
        public void LoadSceneWithFiniteStateLoadsAfterItsDelayOnEachEntry()
        {
            Spawn<LoadSceneWithFiniteState>(l =>
            {
                Serialized.Set(l, "sceneName", "Level");
                Serialized.Set(l, "state", state);
                Serialized.Set(l, "delay", 0.5f);
            });

            // With a 0.5 second delay, three frames of 0.25 are not enough and two more are.
            state.EnterState();
            EngineLoop.Frames(3, 0.25f);
            Assert.False(Loaded("Level"));
            EngineLoop.Frames(2, 0.25f);
            Assert.True(Loaded("Level"));

            // After the unload, exiting and entering the state again must load the scene a second
            // time.
            SceneManager.UnloadSceneAsync("Level");
            state.ExitState();
            state.EnterState();
            EngineLoop.Frames(5, 0.25f);
            Assert.True(Loaded("Level"));
        }

        [Fact]
        public void LoadSceneFromASharedStringReplacesTheScenesInSingleMode()
        {
            var sceneName = ScriptableObject.CreateInstance<SharedString>();
            sceneName.Value = "Menu";
            Spawn<LoadSceneWithFiniteStateFromSharedString>(l =>
            {
                // Single mode closes every open scene, which leaves Menu as the only scene and the
                // active one.
                Serialized.Set(l, "loadSceneMode", LoadSceneMode.Single);
                Serialized.Set(l, "sceneName", sceneName);
                Serialized.Set(l, "state", state);
            });

            state.EnterState();
            EngineLoop.Frames(3);

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(1, SceneManager.sceneCount);
        }

        [Fact]
        public void UnloadSceneWithFiniteStateUnloadsALoadedScene()
        {
            SceneManager.LoadScene("Level", LoadSceneMode.Additive);
            Spawn<UnloadSceneWithFiniteState>(u =>
            {
                Serialized.Set(u, "sceneName", "Level");
                Serialized.Set(u, "state", state);
            });

            state.EnterState();
            EngineLoop.Frames(3);

            Assert.False(Loaded("Level"));
        }

        [Fact]
        public void LoadUnloadSceneWithFiniteStateUnloadsTheListedScenesOnceItsSceneIsLoaded()
        {
            // Menu is opened beforehand so the enter step has something to unload.
            SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
            Spawn<LoadUnloadSceneWithFiniteState>(l =>
            {
                Serialized.Set(l, "state", state);
                Serialized.Set(l, "loadSceneOnEnter", "Level");
                // The unload list also holds an empty entry and HUD, which is not loaded, and Menu
                // still unloads.
                Serialized.Set(l, "unloadScenesOnEnter", new[] { "Menu", "", "Hud" });
                // Exiting reverses the enter step: Menu loads and Level unloads.
                Serialized.Set(l, "loadSceneOnExit", "Menu");
                Serialized.Set(l, "unloadScenesOnExit", new[] { "Level" });
            });

            state.EnterState();
            EngineLoop.Frames(4);
            Assert.True(Loaded("Level"));
            Assert.False(Loaded("Menu"));

            state.ExitState();
            EngineLoop.Frames(4);
            Assert.True(Loaded("Menu"));
            Assert.False(Loaded("Level"));
        }

        [Fact]
        public void LoadUnloadScenesAddsAndRemovesItsScenes()
        {
            var scenes = Spawn<LoadUnloadScenes>(l => Serialized.Set(l, "sceneNames", new List<string> { "Level", "Hud" }));

            scenes.Load();
            // The second Load adds nothing; the three scenes are the starting one plus Level and
            // HUD.
            scenes.Load();
            Assert.Equal(3, SceneManager.sceneCount);

            scenes.Unload();
            // Unloading takes a frame before the count falls back to 1.
            EngineLoop.Frame();
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.False(Loaded("Level"));
        }

        [Fact]
        public void IsSceneLoadedSetsEachFlagFromItsScenes()
        {
            var level = ScriptableObject.CreateInstance<SharedBoolean>();
            var menu = ScriptableObject.CreateInstance<SharedBoolean>();
            // The level flag covers HUD or Level, and the menu flag covers only Menu.
            var entries = new List<IsSceneLoadedEntry>
            {
                new IsSceneLoadedEntry { sharedBoolean = level, sceneNames = new List<string> { "Hud", "Level" } },
                new IsSceneLoadedEntry { sharedBoolean = menu, sceneNames = new List<string> { "Menu" } },
            };
            var isLoaded = Spawn<IsSceneLoaded>(i => Serialized.Set(i, "entries", entries));
            SceneManager.LoadScene("Level", LoadSceneMode.Additive);

            isLoaded.Reload();
            // Only Level is loaded, which is enough to set the first flag.
            Assert.Equal((true, false), (level.Value, menu.Value));

            isLoaded.Reset();
            // Reset clears both flags.
            Assert.Equal((false, false), (level.Value, menu.Value));
        }
    }
#pragma warning restore CS0618
}
