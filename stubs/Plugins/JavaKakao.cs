// Stands in for the Java class com.kakao.inter.KakaoInterface (the Kakao plug-in) and for UnitySendMessage from Java: answers reach GameObjects one frame later.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace JavaStandIns
{
	/// <summary>com.kakao.inter.KakaoInterface. The game's SNS_* calls go to the native server stand-in, whose answers (LoginOK, PostOK, InviteFriendSuccessed, ...) arrive here and go on to the "kakaodelegate" object.</summary>
	public class KakaoInterface
	{
		public static void Create(object activity) { JavaBridge.Configure(); JavaBridge.Ensure(); }
		public static void OnPause(object activity) { }
		public static void OnResume(object activity) { }
	}

	/// <summary>What the Java side shares: the setting handed to the native server stand-in, and messages to GameObjects delivered on the next frame (as UnitySendMessage is).</summary>
	public static class JavaBridge
	{
		/// <summary>Name of the GameObject that holds the kakaodelegate component.</summary>
		public static string KakaoReceiver = "kakaodelegate";
		static readonly Queue<string[]> queue = new Queue<string[]>();
		static GameObject pump;
		delegate void Sink(IntPtr method);
		static readonly Sink sink = m => Send(KakaoReceiver, Marshal.PtrToStringUTF8(m), string.Empty);

		[DllImport("PlatformSystem")] static extern void stub_config(string root, string saveDir);
		[DllImport("PlatformSystem")] static extern void stub_sns_sink(Sink f);
		[DllImport("PlatformSystem")] static extern IntPtr stub_pp(string what);

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			AndroidJavaClass.Register("com.pmangplus.unity3d.PPFacade", new PPFacade());
			AndroidJavaClass.Register("com.kakao.inter.KakaoInterface", new KakaoInterface());
			try { stub_sns_sink(sink); }
			catch (Exception e) { Debug.LogWarning("PlatformSystem not loaded: " + e.Message); }
			Configure();
		}

		/// <summary>Hands the server stand-in's setting (GAME_SERVER_ROOT, GAME_SERVER_SAVE, as the start or a test set them) to the native side.</summary>
		public static void Configure()
		{
			string root = Environment.GetEnvironmentVariable("GAME_SERVER_ROOT"), save = Environment.GetEnvironmentVariable("GAME_SERVER_SAVE");
			if (root == null && save == null) return;
			try { stub_config(root, save); }
			catch (Exception e) { Debug.LogWarning("PlatformSystem not loaded: " + e.Message); }
		}

		internal static string Server(string what) { return Marshal.PtrToStringUTF8(stub_pp(what)); }

		/// <summary>Queues GameObject.Find(target).SendMessage(method, arg) for the next frame.</summary>
		public static void Send(string target, string method, string arg)
		{
			Debug.Log("Java -> " + target + "." + method + "(" + arg + ")");
			queue.Enqueue(new[] { target, method, arg });
			Ensure();
		}

		/// <summary>Makes sure the object that delivers the messages exists (objects go at LoadLevel and PlayerLoop.Reset).</summary>
		public static void Ensure()
		{
			if (pump) return;
			pump = new GameObject("JavaBridge");
			pump.AddComponent<JavaBridgePump>();
		}

		internal static void Deliver()
		{
			for (int n = queue.Count; n > 0; n--)
			{
				string[] m = queue.Dequeue();
				GameObject g = GameObject.Find(m[0]);
				if (g) g.SendMessage(m[1], m[2]);
				else Debug.LogWarning("Java: no GameObject " + m[0] + " for " + m[1]);
			}
		}
	}

	public class JavaBridgePump : MonoBehaviour
	{
		void Update() { JavaBridge.Deliver(); }
	}
}
