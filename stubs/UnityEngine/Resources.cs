// Stands in for the Unity engine: Resources (files under src/Resources, blank placeholders for prefabs), TextAsset, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes { get { return data; } }
	}

	public static class Resources
	{
		/// <summary>The folder that Load reads; default: src/Resources of the repo holding Game.sln.</summary>
		public static string RootPath = Path.Combine(Application.RepoRoot(), "src", "Resources");
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, null); }
		/// <summary>Reads RootPath/path.(any extension): text → TextAsset, .png/.jpg → Texture2D. A GameObject or component
		/// request (or an untyped one under a Prefabs folder) with no file gives a blank placeholder prefab named after the path's last part.</summary>
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type;
			Object o;
			if (loaded.TryGetValue(key, out o) && o) return o;
			o = LoadFile(path, type);
			if ((object)o == null)
			{
				bool prefab = type == null ? ("/" + path).Contains("/Prefabs/") : type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
				if (!prefab) return null;
				GameObject g = Placeholders.Make(path.Substring(path.LastIndexOf('/') + 1));
				o = type == null || type == typeof(GameObject) ? g : g.GetComponent(type);
				if ((object)o == null) return null;
			}
			loaded[key] = o;
			return o;
		}

		static Object LoadFile(string path, Type type)
		{
			string full = Path.Combine(RootPath, path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string fn = Path.GetFileName(f);
				if (fn != name && !(fn.StartsWith(name + ".") && fn.IndexOf('.', name.Length + 1) < 0) || fn.EndsWith(".meta")) continue;
				string ext = Path.GetExtension(fn).ToLowerInvariant();
				Object o;
				if (ext == ".png" || ext == ".jpg")
				{
					Texture2D t = new Texture2D(2, 2);
					t.LoadImage(File.ReadAllBytes(f));
					o = t;
				}
				else o = new TextAsset(File.ReadAllBytes(f));
				o.name = name;
				if (type == null || type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	/// <summary>The blank-placeholder rule for prefabs that are not written.</summary>
	internal static class Placeholders
	{
		const int MaxDepth = 3, ArrayCount = 16;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Make(string name) { return new GameObject(name, true) { placeholder = true }; }

		internal static GameObject BlankChild(GameObject parent, string name)
		{
			GameObject g = new GameObject(name, parent.asset) { placeholder = true, depth = parent.depth + 1 };
			g.transform.SetParent(parent.transform, false);
			return g;
		}

		internal static Component AddBlank(GameObject g, Type t)
		{
			if (!t.IsAbstract && !t.IsInterface) return typeof(Component).IsAssignableFrom(t) ? g.AddComponent(t) : null;
			string n = g.name.EndsWith("(Clone)") ? g.name.Substring(0, g.name.Length - 7) : g.name;
			Type c = FindType(n + "Config", t) ?? FindType(n, t) ?? FindType(null, t);
			return c != null && typeof(Component).IsAssignableFrom(c) ? g.AddComponent(c) : null;
		}

		/// <summary>The loaded non-abstract subclass of baseType with that name (name null: the only one there is).</summary>
		internal static Type FindType(string name, Type baseType)
		{
			string key = name + "|" + baseType.FullName;
			Type found;
			if (types.TryGetValue(key, out found)) return found;
			int count = 0;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
					if (t != null && (name == null || t.Name == name) && !t.IsAbstract && baseType.IsAssignableFrom(t)) { found = t; count++; }
			}
			if (count > 1) found = null;
			types[key] = found;
			return found;
		}

		/// <summary>A blank component's null inspector fields of GameObject/Component type (and arrays of them) get blank children named after the field;
		/// string arrays get names after the field, other arrays are empty.</summary>
		internal static void Fill(Component c)
		{
			if (c is Animation an && (object)an.clip == null) { an.clip = new AnimationClip { name = c.go.name }; an.clips.Add(an.clip); }
			if (c is Transform) return;
			bool deep = c.go.depth >= MaxDepth;
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(HideInInspector), false)) continue;
					if (f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (!deep && (Plain(ft) || ft.IsArray && Plain(ft.GetElementType()))) { f.SetValue(c, PlainBlank(c.go, f.Name, ft)); continue; } // [Serializable] classes: blanks under a child named after the field
					if (ft == typeof(string[])) { string[] n = new string[ArrayCount]; for (int i = 0; i < ArrayCount; i++) n[i] = f.Name + i; f.SetValue(c, n); } // names of blank art
					else if (ft.IsArray && (deep || !Blankable(ft.GetElementType()))) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); // serialized arrays are never null
					else if (deep) continue;
					else if (ft.IsArray)
					{
						Array a = Array.CreateInstance(ft.GetElementType(), ArrayCount);
						for (int i = 0; i < ArrayCount; i++) a.SetValue(Blank(c.go, f.Name + i, ft.GetElementType()), i);
						f.SetValue(c, a);
					}
					else if (Blankable(ft)) f.SetValue(c, Blank(c.go, f.Name, ft));
					// A circular list's row holder (UIDraggableCircularPanel) gets blank rows named by index, as deep as the list itself.
					if (f.Name == "BasePositionTransfrom" && f.GetValue(c) is Transform rows && rows.childCount == 0)
						for (int i = 0; i < ArrayCount; i++) BlankChild(rows.go, i.ToString()).depth = c.go.depth;
					else if (ft == typeof(AnimationClip)) f.SetValue(c, new AnimationClip { name = f.Name });
				}
		}
		static bool Plain(Type t) { return t.IsClass && t.IsSerializable && !t.IsAbstract && !Blankable(t) && !t.FullName.StartsWith("System.") && t.GetConstructor(Type.EmptyTypes) != null; }
		static object PlainBlank(GameObject parent, string name, Type t)
		{
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(t.GetElementType(), ArrayCount);
				for (int i = 0; i < ArrayCount; i++) a.SetValue(PlainBlank(parent, name + i, t.GetElementType()), i);
				return a;
			}
			object o = Activator.CreateInstance(t);
			GameObject g = BlankChild(parent, name);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (f.GetValue(o) == null && Blankable(f.FieldType)) f.SetValue(o, Blank(g, f.Name, f.FieldType));
			return o;
		}
		static bool Blankable(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }
		static object Blank(GameObject parent, string name, Type t)
		{
			GameObject g = BlankChild(parent, name);
			if (t == typeof(GameObject)) return g;
			Component k = g.GetComponent(t);
			return (object)k == null ? null : k;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	/// <summary>Holds the bytes it was made from; loads nothing from them.</summary>
	public class AssetBundle : Object
	{
		internal byte[] data;
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { assetBundle = new AssetBundle { data = binary, name = "AssetBundle" }, isDone = true };
		}
		internal static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return new AssetBundle { data = binary }; }
		/// <summary>Missing art: one blank placeholder prefab named after the bundle.</summary>
		public Object[] LoadAll() { return new Object[] { Placeholders.Make(name ?? "AssetBundle") }; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}
}
