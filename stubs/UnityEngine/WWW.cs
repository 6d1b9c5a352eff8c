// Stands in for the Unity engine: WWW, answered from files on this machine (file:// URLs; http(s)://HOST/PATH from $GAME_SERVER_ROOT/HOST/PATH).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly int frame;
		readonly byte[] data;
		readonly string err;
		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			frame = Time.frameCount;
			string path = LocalPath(url);
			if (path != null && File.Exists(path)) data = File.ReadAllBytes(path);
			else if (path != null && path.EndsWith(".unity3d")) data = new byte[0]; // missing art: a blank bundle
			else err = url.StartsWith("file:") ? "Couldn't open file " + path : "404 Not Found";
		}

		/// <summary>The file that answers a URL: file:// paths as they are, http(s)://HOST/PATH under GAME_SERVER_ROOT.</summary>
		internal static string LocalPath(string url)
		{
			if (url.StartsWith("file://")) return Uri.UnescapeDataString(url.Substring(7));
			int s = url.IndexOf("://");
			if (s < 0) return null;
			string rest = url.Substring(s + 3);
			int q = rest.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) rest = rest.Substring(0, q);
			return Path.Combine(ServerRoot, Uri.UnescapeDataString(rest).TrimStart('/'));
		}
		static string ServerRoot
		{
			get
			{
				string r = Environment.GetEnvironmentVariable("GAME_SERVER_ROOT");
				return string.IsNullOrEmpty(r) ? Path.Combine(Application.RepoRoot(), "stubs", "server") : r;
			}
		}

		/// <summary>Finishes one frame after it was made.</summary>
		public bool isDone { get { return Time.frameCount > frame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? err : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public AssetBundle assetBundle { get { return isDone && data != null ? AssetBundle.CreateFromMemoryImmediate(data) : null; } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}
}
