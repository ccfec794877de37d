// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Assets registered by the start come first, then the files under the project's Resources/ folder (as TextAssets). Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		string decoded;

		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }

		public byte[] bytes { get { return data; } }

		public string text
		{
			get
			{
				if (decoded == null)
				{
					int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
					decoded = Encoding.UTF8.GetString(data, bom, data.Length - bom);
				}
				return decoded;
			}
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>();

		// stand-in hook: the start registers its prefabs and other assets under a Resources path
		public static void Register(string path, Object asset) { registered[Norm(path)] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			path = Norm(path);
			Object asset;
			if (registered.TryGetValue(path, out asset) && (asset = As(asset, type)) != null)
				return asset;
			if (!type.IsAssignableFrom(typeof(TextAsset)))
				return null;
			int slash = path.LastIndexOf('/');
			string dir = Folder(path.Substring(0, Math.Max(slash, 0)));
			string file = dir == null ? null : Pick(Directory.EnumerateFiles(dir).Where(f => !f.EndsWith(".meta")), path.Substring(slash + 1), Path.GetFileNameWithoutExtension);
			return file == null ? null : Text(file);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = Norm(path);
			var all = registered.Where(kv => path == "" || kv.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
				.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => As(kv.Value, typeof(T))).OfType<T>().ToList();
			string dir = typeof(T).IsAssignableFrom(typeof(TextAsset)) ? Folder(path) : null;
			if (dir != null)
				all.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
					.OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => Text(f)).OfType<T>());
			return all.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var kv in loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).ToList())
				loaded.Remove(kv.Key);
		}

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		static Object As(Object asset, Type type)
		{
			if (asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			var go = asset as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		static TextAsset Text(string file)
		{
			TextAsset asset;
			if (!loaded.TryGetValue(file, out asset))
				loaded[file] = asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			return asset;
		}

		// the Resources/ folder: HAPPYRACING_RESOURCES, or found beside HappyRacing.csproj above the current or the program's folder
		static string Root()
		{
			string env = Environment.GetEnvironmentVariable("HAPPYRACING_RESOURCES");
			if (!string.IsNullOrEmpty(env))
				return Directory.Exists(env) ? env : null;
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "HappyRacing.csproj")))
						return Path.Combine(d.FullName, "Resources");
			return null;
		}

		// Unity's resource paths ignore case: walk down folder by folder
		static string Folder(string path)
		{
			string dir = Root();
			foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				dir = dir == null ? null : Pick(Directory.EnumerateDirectories(dir), part, Path.GetFileName);
			return dir;
		}

		static string Pick(IEnumerable<string> paths, string name, Func<string, string> key)
		{
			return paths.Where(p => string.Equals(key(p), name, StringComparison.OrdinalIgnoreCase))
				.OrderBy(p => key(p) == name ? 0 : 1).ThenBy(p => p, StringComparer.Ordinal).FirstOrDefault();
		}
	}
}
