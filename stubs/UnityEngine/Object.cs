// Stands in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform), coroutines and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}

	public class Object
	{
		static int nextId;
		internal readonly int instanceId = ++nextId;
		internal bool destroyed, dying;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return (object)a == (object)b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object c = Cloner.Clone(original);
			Transform t = c is GameObject g ? g.transform : c is Component k ? k.transform : null;
			if ((object)t != null) { t.position = position; t.rotation = rotation; }
			return c;
		}
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			PlayerLoop.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) obj.DestroyNow(); }
		/// <summary>The live components of type T on active objects.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> r = new List<T>();
			foreach (GameObject g in GameObject.all.ToArray())
				if (g.activeInHierarchy) foreach (Component c in g.components) if (c is T t && !c.destroyed) r.Add(t);
			return r.ToArray();
		}
		internal virtual void DestroyNow() { destroyed = true; }
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		[ThreadStatic] internal static GameObject adding;
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, asset;
		/// <summary>A blank stand-in for a missing prefab: GetComponent adds blank components, Transform.Find makes blank children.</summary>
		public bool placeholder;
		internal int depth;
		public int layer;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name; this.asset = asset;
			AddComponent(typeof(Transform));
			if (!asset) all.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && ((object)transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Behaviours.Refresh(this);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject g in all.ToArray())
			{
				if (g.destroyed || g.name != parts[0] || !g.activeInHierarchy) continue;
				if (name.StartsWith("/") && (object)g.transform.parentT != null) continue;
				if (parts.Length == 1) return g;
				Transform t = g.transform.FindPath(parts, 1, false);
				if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponent(Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if ((object)GetComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract) AddComponent(rc.m_Type0);
			GameObject prev = adding; adding = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(t, true); } finally { adding = prev; }
			c.go = this;
			components.Add(c);
			if (placeholder) Placeholders.Fill(c);
			if (c is MonoBehaviour m) { if (!asset) PlayerLoop.behaviours.Add(m); Behaviours.Refresh(m); }
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		internal Component GetComponent(Type t)
		{
			foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return placeholder ? Placeholders.AddBlank(this, t) : null;
		}
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }
		internal Component[] GetComponents(Type t) { return components.FindAll(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
		internal Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			List<Component> r = new List<Component>();
			Collect(this, t, includeInactive, r);
			return r.ToArray();
		}
		static void Collect(GameObject g, Type t, bool inactive, List<Component> r)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (!c.destroyed && t.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform ch in g.transform.children.ToArray()) Collect(ch.gameObject, t, inactive, r);
		}
		internal Component GetComponentNoBlank(Type t) { foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c; return null; }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Behaviours.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (destroyed || dying) return;
			dying = true;
			for (int i = components.Count - 1; i > 0; i--) components[i].DestroyNow(); // as Unity: the object's own components, then (with its Transform) the children
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
			if ((object)transform.parentT != null) transform.parentT.children.Remove(transform);
			transform.parentT = null;
			transform.destroyed = true;
			destroyed = true;
			all.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		protected Component() { go = GameObject.adding; }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go == null ? null : go.transform; } }
		public override string name { get { return (object)go == null ? "" : go.name; } set { if ((object)go != null) go.name = value; } }
		public Animation animation { get { return go.animation; } }
		public Collider collider { get { return go.collider; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		internal override void DestroyNow()
		{
			if (destroyed || dying) return;
			// Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
			// a Transform and logs an error.
			if (this is Transform) { go.DestroyNow(); return; }
			dying = true;
			if (this is MonoBehaviour m) Behaviours.Destroyed(m);
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; if (this is MonoBehaviour m) Behaviours.Refresh(m); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Behaviours.Start(this, routine, null); }
		public void StopAllCoroutines() { Behaviours.StopAll(this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	/// <summary>A running coroutine: a stack of iterators (nested IEnumerators run in place) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal float until;
		internal int frame = -1;

		internal bool Ready()
		{
			if (wait == null) return frame != Time.frameCount;
			if (wait is Coroutine c) return c.done;
			if (wait is WWW w) return w.isDone;
			if (wait is AsyncOperation a) return a.isDone;
			return Time.time >= until;
		}

		internal void Step()
		{
			if (done || !Ready()) return;
			frame = Time.frameCount; wait = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { stack.Push(nested); continue; }
				if (cur is WaitForSeconds ws) { wait = ws; until = Time.time + ws.seconds; }
				else if (cur is Coroutine || cur is WWW || cur is AsyncOperation) wait = cur;
				return;
			}
			done = true;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lpos = Vector3.zero, lscale = Vector3.one;
		Quaternion lrot = Quaternion.identity;

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		public Vector3 position
		{
			get { return (object)parentT == null ? lpos : parentT.localToWorldMatrix.MultiplyPoint3x4(lpos); }
			set { lpos = (object)parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return (object)parentT == null ? lrot : Quaternion.Mul(parentT.rotation, lrot); }
			set { lrot = (object)parentT == null ? value : Quaternion.Mul(Quaternion.Inverse(parentT.rotation), value); }
		}
		public Vector3 lossyScale { get { return (object)parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); } }
		public Matrix4x4 localToWorldMatrix
		{
			get { Matrix4x4 m = Matrix4x4.TRS(lpos, lrot, lscale); return (object)parentT == null ? m : parentT.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		internal Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		internal void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == (object)parentT) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if ((object)parentT != null) parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				lscale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
			}
			if (wasActive != gameObject.activeInHierarchy) Behaviours.Refresh(gameObject);
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name) { return FindPath(name.Split('/'), 0, go.placeholder); }
		public Transform FindChild(string name) { return Find(name); }
		internal Transform FindPath(string[] parts, int start, bool makeBlank)
		{
			Transform t = this;
			for (int i = start; i < parts.Length; i++)
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == parts[i]) { next = c; break; }
				if ((object)next == null)
				{
					if (!makeBlank || !t.go.placeholder) return null;
					next = Placeholders.BlankChild(t.go, parts[i]).transform;
				}
				t = next;
			}
			return t;
		}
	}
}
