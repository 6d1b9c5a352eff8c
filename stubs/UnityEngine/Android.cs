// Stands in for the Unity engine: AndroidJavaClass/AndroidJavaObject, which hand each call to the stand-in registered for the Java class name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static readonly Dictionary<string, object> standIns = new Dictionary<string, object>();
		static bool pluginsLoaded;
		readonly string className;
		readonly object target;

		public AndroidJavaObject(string className, params object[] args) : this(className, true, args) { }
		internal AndroidJavaObject(string className, bool construct, object[] args)
		{
			this.className = className;
			target = Lookup(className);
			if (construct && target != null && Method("ctor", args.Length) != null) Invoke("ctor", args, typeof(void));
			else if (construct && target == null) Debug.Log("AndroidJavaObject: new " + className + "(" + string.Join(", ", args) + ")");
		}
		internal AndroidJavaObject(string className, object target) { this.className = className; this.target = target; }

		internal static void RegisterStandIn(string javaClassName, object standIn) { lock (standIns) standIns[javaClassName] = standIn; }
		static object Lookup(string name)
		{
			lock (standIns)
			{
				if (!pluginsLoaded)
				{
					pluginsLoaded = true;
					try { RuntimeHelpers.RunModuleConstructor(Assembly.Load("Plugins").ManifestModule.ModuleHandle); }
					catch (Exception e) { Debug.LogWarning("AndroidJavaClass: Plugins not loaded: " + e.Message); }
					if (!standIns.ContainsKey("com.unity3d.player.UnityPlayer")) standIns["com.unity3d.player.UnityPlayer"] = new UnityPlayer();
				}
				object o;
				return standIns.TryGetValue(name, out o) ? o : null;
			}
		}

		MethodInfo Method(string name, int argc)
		{
			// Methods are matched by name and argument count only, unlike Unity, which matches the
			// JNI signature built from the argument types.
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
				if (m.Name == name && m.GetParameters().Length == argc) return m;
			return null;
		}

		object Invoke(string name, object[] args, Type ret)
		{
			if (args == null) args = new object[0];
			MethodInfo m = target == null ? null : Method(name, args.Length);
			if (m == null)
			{
				Debug.Log("AndroidJava: " + className + "." + name + "(" + string.Join(", ", args) + ")" + (target == null ? "" : " (no such method on the stand-in)"));
				return Default(ret);
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] a = new object[args.Length];
			for (int i = 0; i < a.Length; i++) a[i] = Convert(args[i], ps[i].ParameterType);
			object r;
			try { r = m.Invoke(m.IsStatic ? null : target, a); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			return Convert(r, ret);
		}

		static object Default(Type t) { return t == typeof(void) || !t.IsValueType ? null : Activator.CreateInstance(t); }
		static object Convert(object v, Type t)
		{
			if (t == typeof(void)) return null;
			if (v == null) return Default(t);
			if (t.IsInstanceOfType(v)) return v;
			if (t == typeof(AndroidJavaObject)) return new AndroidJavaObject(v.GetType().FullName, v);
			if (v is AndroidJavaObject j && j.target != null && t.IsInstanceOfType(j.target)) return j.target;
			try { return System.Convert.ChangeType(v, t); } catch (Exception) { return Default(t); }
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, args, typeof(void)); }
		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args, typeof(T)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, typeof(void)); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args, typeof(T)); }
		/// <summary>
		/// Reads instance properties and fields as well as static ones, where Unity's GetStatic
		/// reads only static Java fields.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
		T Get<T>(string fieldName)
		{
			if (target != null)
			{
				Type tt = target.GetType();
				PropertyInfo p = tt.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
				if (p != null) return (T)Convert(p.GetValue(target), typeof(T));
				FieldInfo f = tt.GetField(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
				if (f != null) return (T)Convert(f.GetValue(target), typeof(T));
			}
			return (T)Invoke(fieldName, null, typeof(T));
		}

		/// <summary>com.unity3d.player.UnityPlayer, answered by the engine stand-in.</summary>
		sealed class UnityPlayer
		{
			public AndroidJavaObject currentActivity = new AndroidJavaObject("android.app.Activity", (object)null);
			public static void UnitySendMessage(string obj, string method, string arg) { GameObject g = GameObject.Find(obj); if (g) g.SendMessage(method, arg); }
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false, new object[0]) { }
		/// <summary>Hands the calls for a Java class name to standIn's public methods (same name and argument count).</summary>
		public static void Register(string javaClassName, object standIn) { RegisterStandIn(javaClassName, standIn); }
	}
}
