// Stand-in for the Unity engine: Resources read from plain text files in the Resources folder
// beside the running program.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// NAME.asset for a ScriptableObject, NAME.prefab for a GameObject; null when there is no
        /// such file, as in Unity.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            bool prefab = typeof(T) == typeof(GameObject);
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + (prefab ? ".prefab" : ".asset"));
            if (!File.Exists(file))
            {
                return null;
            }
            return (T)(prefab ? LoadPrefab(file, path) : LoadAsset(typeof(T), file));
        }

        /// <summary>
        /// Lines of "field: value" set the public and [SerializeField] fields of a new asset.
        /// </summary>
        private static Object LoadAsset(Type type, string file)
        {
            Object asset = (Object)Activator.CreateInstance(type);
            foreach (string line in File.ReadAllLines(file))
            {
                int colon = line.IndexOf(':');
                if (colon < 0 || line.StartsWith("#"))
                {
                    continue;
                }
                FieldInfo field = type.GetField(line.Substring(0, colon).Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                {
                    continue;
                }
                string text = line.Substring(colon + 1).Trim();
                field.SetValue(asset, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, text) : Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
            }
            return asset;
        }

        /// <summary>
        /// One object a line: "path/from/root | Component, Component | inactive". Parents that a
        /// path names are made on the way; the last two parts may be left out.
        /// </summary>
        private static GameObject LoadPrefab(string file, string name)
        {
            GameObject root = new GameObject(name);
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                string[] parts = line.Split('|').Select(p => p.Trim()).ToArray();
                Transform current = root.transform;
                foreach (string childName in parts[0].Split('/'))
                {
                    Transform child = current.Find(childName);
                    if (child == null)
                    {
                        child = new GameObject(childName).transform;
                        child.SetParent(current);
                    }
                    current = child;
                }
                foreach (string typeName in parts.Length > 1 ? parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) : new string[0])
                {
                    current.gameObject.AddComponent(typeof(Object).Assembly.GetTypes().Single(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t)));
                }
                current.gameObject.SetActive(parts.Length < 3 || parts[2] != "inactive");
            }
            return root;
        }
    }
}
