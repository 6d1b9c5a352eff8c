// Stands in for the Unity engine: renderer and device types (Camera, Material, Texture, Texture2D, Animation, AudioSource, Collider, GUI) that hold their values and draw or sound nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum CameraClearFlags { Color = 2 }

	/// <summary>As the NGUI camera: orthographic, one unit is half the screen height.</summary>
	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Color;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int eventMask = -1;
		/// <summary>
		/// The point maps through a fixed orthographic view where one unit is half the screen
		/// height, ignoring p.z and any projection setting, whereas Unity builds the ray from the
		/// camera's own projection. For example, the screen centre gives x = y = 0: a ray from the
		/// camera's origin along its forward axis.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			float x = (p.x / Screen.width * 2f - 1f) * Screen.width / Screen.height, y = p.y / Screen.height * 2f - 1f;
			Vector3 a = transform.TransformPoint(new Vector3(x, y, 0f));
			return new Ray(a, transform.TransformPoint(new Vector3(x, y, 1f)) - a);
		}
	}

	public class Material : Object { }

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object
	{
		static int nextNative = 1;
		readonly int nativeId = nextNative++;
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public int GetNativeTextureID() { return nativeId; }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; }
		/// <summary>
		/// format and mipmap are ignored here. Unity uses them to choose the texture's pixel layout
		/// and whether it has a mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }
		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }
		Color32[] Pixels { get { if (pixels == null || pixels.Length != w * h) pixels = new Color32[w * h]; return pixels; } }
		internal void Resize(int width, int height) { w = width; h = height; pixels = null; }

		/// <summary>Reads the size from a PNG (IHDR) or JPEG (SOFn) header; the pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				Resize(BE(data, 16), BE(data, 20));
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{ Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]); return true; }
					i += 2 + len;
				}
			}
			return false;
		}
		static int BE(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

		/// <summary>A valid RGBA PNG of the texture's pixels (top row first).</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			Color32[] px = Pixels;
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutBE(ihdr, 0, w); PutBE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void PutBE(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBE(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8); s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4]; PutBE(c, 0, (int)~crc); s.Write(c, 0, 4);
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	/// <summary>A clip's play state; its time runs with Time.time while it plays.</summary>
	public class AnimationState
	{
		internal Animation owner;
		internal bool playing;
		float baseTime, startAt, spd = 1f;
		internal AnimationClip clip;
		float length { get { return clip.length; } }
		bool Ends { get { return owner.wrapMode != WrapMode.Loop; } }
		internal void Check()
		{
			if (playing && Ends && (spd >= 0 ? RawTime >= length : RawTime <= 0)) { playing = false; baseTime = 0; }
		}
		float RawTime { get { return playing ? baseTime + (Time.time - startAt) * spd : baseTime; } }
		public float time { get { Check(); return RawTime; } set { baseTime = value; startAt = Time.time; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		public float speed { get { return spd; } set { baseTime = RawTime; startAt = Time.time; spd = value; } }
		internal bool enabled { get { Check(); return playing; } set { if (value == playing) return; baseTime = RawTime; startAt = Time.time; playing = value; } }
		internal void Play() { if (!playing) { startAt = Time.time; if (Ends && (baseTime >= length || baseTime < 0)) baseTime = 0; } playing = true; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		internal List<AnimationClip> clips = new List<AnimationClip>();
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		AnimationClip Clip(string name)
		{
			if ((object)clip != null && clip && clip.name == name) return clip;
			foreach (AnimationClip c in clips) if (c && c.name == name) return c;
			return null;
		}
		// On a blank placeholder a clip (and its state) that its missing art would hold is answered blank, as Transform.Find answers a child.
		public AnimationClip GetClip(string name) { AnimationClip c = Clip(name); if ((object)c == null && go.placeholder) clips.Add(c = new AnimationClip { name = name }); return c; }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				AnimationClip c = GetClip(name);
				if ((object)c == null) return null;
				if (!states.TryGetValue(name, out s) || s.clip != (object)c) states[name] = s = new AnimationState { owner = this, clip = c };
				return s;
			}
		}
		public bool Play() { return (object)clip != null && Play(clip.name); }
		bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states.Values) if (o != s) o.enabled = false;
			s.Play();
			return true;
		}
		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } }
		/// <summary>
		/// Sample does nothing here, while Unity's Sample applies the current animation state to
		/// the object at once.
		/// </summary>
		public void Sample() { }
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }
	}

	public class AudioClip : Object
	{
		int samples, channels;
		float[] data;
		/// <summary>
		/// Only name, length and channel count are kept. frequency, _3D and stream are ignored,
		/// unlike Unity, which uses them for the clip's playback.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels };
		}
		public bool SetData(float[] d, int offsetSamples)
		{
			if (data == null) data = new float[samples * channels];
			Array.Copy(d, 0, data, Math.Min(offsetSamples * channels, data.Length), Math.Min(d.Length, data.Length - Math.Min(offsetSamples * channels, data.Length)));
			return true;
		}
	}

	/// <summary>Holds its clip and settings; sounds nothing.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public void Play() { }
	}

	public static class AudioSettings
	{
		/// <summary>
		/// This is a fixed value here, where Unity reports the actual output rate of the audio
		/// system.
		/// </summary>
		public static int outputSampleRate = 44100;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point;
	}

	/// <summary>Immediate-mode GUI: draws nothing; Button is never pressed.</summary>
	public static class GUI
	{
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static string TextArea(Rect position, string text) { return text; }
	}
}
