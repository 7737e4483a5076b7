// Stand-in for the engine's Resources: assets from the folder Resources/ under the data folder. Text files load as TextAsset, images as Texture2D; missing art of a requested type is a blank.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Files are found by name under Application.dataPath/Resources at load time and cached by path
	/// and requested type. A typed Load of a missing file returns a new blank object, where Unity
	/// returns null.
	/// </summary>
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".exr" };
		static readonly string[] soundExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = FindFile(path);
			string key = path + "|" + systemTypeInstance.FullName;
			if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
			Object asset = file != null ? FromFile(file, systemTypeInstance) : Blank(Path.GetFileName(path), systemTypeInstance);
			if (asset != null) loaded[key] = asset;
			return asset;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var found = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					if (file.EndsWith(".meta")) continue;
					Object asset = FromFile(file, systemTypeInstance);
					if (asset != null) found.Add(asset);
				}
			return found.ToArray();
		}

		// Drops the asset from memory; a later Load reads it again.
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(loaded))
				if (ReferenceEquals(kv.Value, assetToUnload)) loaded.Remove(kv.Key);
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
				if (!file.EndsWith(".meta") && Path.GetFileNameWithoutExtension(file) == name) return file;
			return null;
		}

		static Object FromFile(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			Object asset;
			if (Array.IndexOf(textExtensions, ext) >= 0) asset = new TextAsset(File.ReadAllBytes(file));
			else if (Array.IndexOf(imageExtensions, ext) >= 0)
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				asset = tex;
			}
			else if (Array.IndexOf(soundExtensions, ext) >= 0) asset = new AudioClip(name, 0f);
			else return type == typeof(Object) ? null : Blank(name, type);
			asset.name = name;
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		// A blank asset of the requested type; none for an untyped or text load.
		static Object Blank(string name, Type type)
		{
			Object asset;
			if (type == typeof(Object) || type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject)) asset = new GameObject(name, true);
			else if (typeof(Component).IsAssignableFrom(type))
			{
				var g = new GameObject(name, true);
				asset = type == typeof(Transform) ? g.transform : g.AddComponent(type);
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
			else if (type == typeof(AudioClip)) asset = new AudioClip(name, 0f);
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
