using System.Collections.Generic;
using System.Linq;
using Example;
using Lorvezo.Microbiomes;
using UnityEngine;

namespace Lorvezo.Tests.Microbiomes
{
    /// <summary>
    /// A small board built as its scene holds it (the example's level builder), played through the
    /// example's pointer host.
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        protected readonly Level Level;
        protected readonly FragmentView Sugar;
        protected readonly FragmentView Salt;

        protected GameTest(int width = 3, int depth = 3)
        {
            Level = new Level(width, depth);
            Sugar = Level.Prefabs.Fragment("Sugar", "fragment.sugar");
            Salt = Level.Prefabs.Fragment("Salt", "fragment.salt");
        }

        protected Host Host => new Host(Level);
        protected LevelView.LevelState State => Level.StateManager.ActiveState;
        protected TileView.TileState TileAt(int x, int z) => State.TileStates.Single(t => t.TileView == Level.Tiles[x, z]);
        protected string ElementAt(int x, int z) => TileAt(x, z).NotDestroyedElementState?.ElementPrefab.name;
        protected int FragmentsAt(int x, int z, FragmentView prefab) => TileAt(x, z).NotDestroyedFragmentStates.Count(f => f.FragmentPrefab == prefab);

        /// <summary>An organism with the given abilities; index 0 is taken by the first.</summary>
        protected ElementView Organism(string name, params System.Action<GameObject>[] abilities) =>
            Level.Prefabs.Element(name, "element." + name.ToLower(), 0, abilities);

        /// <summary>
        /// A scene component on a new object: its fields of the level's state manager and tutorial
        /// system set, then configure, then its other empty scene references given child objects.
        /// </summary>
        protected T Wired<T>(System.Action<T> configure = null) where T : Component => Spawn<T>(c =>
        {
            for (var type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType == typeof(StateManager)) field.SetValue(c, Level.StateManager);
                    if (field.FieldType == typeof(TutorialSystem)) field.SetValue(c, Level.TutorialSystem);
                }
            }
            configure?.Invoke(c);
            Prefabs.Wire(c, Level.Localiser);
        });

        protected static (string, object) Set(string field, object value) => (field, value);

        protected static List<T> ListOf<T>(params T[] items) => items.ToList();

        protected void EndTurn()
        {
            Host.Click("end");
            Host.RunUntilWaiting();
        }
    }
}
