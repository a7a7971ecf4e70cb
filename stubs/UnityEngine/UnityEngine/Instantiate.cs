// Stand-in for Unity's Instantiate and FindObject(s)OfType: a deep copy of a GameObject hierarchy
// with serialized fields copied and references inside the hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, (position, rotation));

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Components on active objects of loaded scenes.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineLoop.gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        private static Object Clone(Object original, Transform parent, (Vector3 position, Quaternion rotation)? pose)
        {
            // The copied asset keeps an empty name here, whereas Unity names it after the original
            // with "(Clone)" appended.
            if (original is ScriptableObject asset) return ScriptableObject.Create(asset.GetType(), copy => Cloner.CopyFields(asset, copy, new Dictionary<Object, Object>()));
            var originalRoot = original is Component component ? component.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var root = Cloner.CopyHierarchy(originalRoot, map);
            root.name = originalRoot.name + "(Clone)";
            foreach (var pair in map) Cloner.CopyFields(pair.Key, pair.Value, map);
            EngineLoop.ChangeHierarchy(root, () =>
            {
                if (parent == null) root.ownScene = SceneManagement.SceneManager.NewObjectScene;
                else
                {
                    root.transform.parentTransform = parent;
                    parent.children.Add(root.transform);
                }
                if (pose == null) return;
                root.transform.position = pose.Value.position;
                root.transform.rotation = pose.Value.rotation;
            });
            return map[original];
        }
    }

    public static class Resources
    {
        /// <summary>Every loaded object of the type: assets, and components of scene objects and prefabs.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            EngineLoop.assets.Where(a => !a.destroyed).OfType<T>()
                .Concat(EngineLoop.gameObjects.SelectMany(g => g.components).OfType<T>()).ToArray();
    }

    internal static class Cloner
    {
        /// <summary>New objects and components of the same types, built outside any scene so no message is sent yet.</summary>
        internal static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
            copy.ownScene = null;
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            if (original.transform.GetType() != typeof(Transform)) copy.transform.ReplaceWith((Transform)Activator.CreateInstance(original.transform.GetType(), true));
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.owner = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static void CopyFields(object original, object copy, Dictionary<Object, Object> map)
        {
            if (original is GameObject) return;
            for (var t = original.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized.IsSerialized(field)) continue;
                    field.SetValue(copy, CopyValue(field.GetValue(original), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    return map.TryGetValue(reference, out var mapped) ? mapped : reference;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var element in list) listCopy.Add(CopyValue(element, map));
                    return listCopy;
            }
            var type = value.GetType();
            // Structs come back as they are, so a List inside a serializable struct stays shared
            // with the original, whereas Unity copies it.
            if (!type.IsClass || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var copy = Serialized.New(type);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
