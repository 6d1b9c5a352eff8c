// Stands in for NGUI 2.x's input side (UICamera, UIButton, UIImageButton, UIButtonMessage, UICheckbox, UIInput, UISlider, UIScrollBar, UIDraggablePanel, IgnoreTimeScale, EventDelegate): state and notifications only, no raycasts.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
}

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static List<UICamera> mList = new List<UICamera>();

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;

	public bool useMouse = true;
	public bool useKeyboard = true;
	public bool useController = true;
	public bool useTouch = true;
	public bool allowMultiTouch = true;

	/// <summary>The Camera beside the first live UICamera.</summary>
	public static Camera mainCamera
	{
		get
		{
			mList.RemoveAll(c => c == null);
			return mList.Count > 0 ? mList[0].GetComponent<Camera>() : null;
		}
	}

	void Awake() { mList.Add(this); }
	void OnDestroy() { mList.Remove(this); }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A tap on go: OnPress(true), OnPress(false) to the object then holding the touch, and OnClick unless
	/// clickNotification became None. Refused (false) while go is inactive, its collider or a UIButton on it is off, or the
	/// first UICamera has touch off.
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (!NGUITools.GetActive(go)) return false;
		Collider col = go.collider;
		if (col != null && !col.enabled) return false;
		foreach (UIButton b in go.GetComponents<UIButton>()) if (!b.isEnabled) return false;
		mList.RemoveAll(c => c == null);
		if (mList.Count > 0 && !mList[0].useTouch) return false;
		currentCamera = mainCamera;
		currentTouchID = 0;
		currentTouch = new MouseOrTouch();
		currentTouch.current = go;
		currentTouch.pressed = go;
		Notify(go, "OnPress", true);
		Notify(currentTouch.pressed, "OnPress", false);
		if (currentTouch.clickNotification != ClickNotification.None) Notify(go, "OnClick", null);
		currentTouch = null;
		currentTouchID = -1;
		return true;
	}
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public bool animLock;
	bool mEnabled = true;

	/// <summary>Kept here and on the object's collider, which is what lets UICamera clicks through.</summary>
	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			Collider col = collider;
			if (col != null) col.enabled = value;
			UpdateColor(value, false);
		}
	}

	public bool enabledImmediate { get { return isEnabled; } set { isEnabled = value; UpdateColor(value, true); } }

	/// <summary>Tints the widget on this object: defaultColor when enabled, grey when not (at once either way).</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		foreach (UIWidget w in GetComponents<UIWidget>()) w.color = shouldBeEnabled ? defaultColor : new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}

public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
}

/// <summary>On the chosen trigger, sends functionName(this gameObject) to target (or to this object).</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	/// <summary>A property, so that a blank (placeholder) component is not handed a blank target.</summary>
	public GameObject target { get; set; }
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A change of state calls onStateChange and sends functionName(flag) to eventReceiver (or this object):
/// Checked and CURRENT_IS_ON when now on; FROM_INSPECTOR when set through isChecked rather than by the
/// user (a click or OnUserToggle). Setting the state it already has notifies nothing.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	[System.Flags]
	public enum FLAG { None = 0, NoSend = 1, Checked = 2, FROM_INSPECTOR = 4, CURRENT_IS_ON = 8 }

	public delegate void OnStateChange(FLAG flag);

	public UISprite checkSprite;
	public float time;
	public GameObject eventReceiver { get; set; }
	public string functionName = "OnSceneChkActivate";
	public OnStateChange onStateChange;
	bool mChecked;

	public bool isChecked { get { return mChecked; } set { Set(value, FLAG.FROM_INSPECTOR); } }

	public void OnUserToggle() { Set(!mChecked, FLAG.None); }

	void OnClick() { if (enabled) OnUserToggle(); }

	void Set(bool state, FLAG how)
	{
		if (state == mChecked) return;
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		FLAG flag = how | (state ? FLAG.Checked | FLAG.CURRENT_IS_ON : FLAG.None);
		if (onStateChange != null) onStateChange(flag);
		if ((flag & FLAG.NoSend) == 0 && !string.IsNullOrEmpty(functionName))
			(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, flag, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A text field. Setting text to a new value sends OnInputChanged(this) to eventReceiver (or this object);
/// SetTextForce sets it silently; Submit sends functionName(text).
/// </summary>
public class UIInput : MonoBehaviour
{
	public GameObject eventReceiver { get; set; }
	public string functionName = "OnSubmit";
	public bool selected;
	string mText = "";

	GameObject Receiver { get { return eventReceiver != null ? eventReceiver : gameObject; } }

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			Receiver.SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetTextForce(string text) { mText = text ?? ""; }

	public void Submit()
	{
		if (!string.IsNullOrEmpty(functionName)) Receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// Setting sliderValue (clamped to 0..1) to a new value calls onValueChange, from code as from the user;
/// Start calls it once with the value the slider starts with.
/// isPress follows OnPress; isPressLastUpdate stays true until the LateUpdate after the release.
/// </summary>
public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;
	public Vector2 fullSize;
	float mValue;

	public bool isPress { get; private set; }
	public bool isPressLastUpdate { get; private set; }

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (onValueChange != null) onValueChange(v);
		}
	}

	void Start() { if (onValueChange != null) onValueChange(mValue); }

	void OnPress(bool pressed)
	{
		if (!enabled) return;
		isPress = pressed;
		if (pressed) isPressLastUpdate = true;
	}

	void LateUpdate() { isPressLastUpdate = isPress; }
}

/// <summary>Setting scrollValue (0..1) to a new value calls onChange; a release calls onEnd.</summary>
public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;
	public OnScrollBarChange onEnd;
	public float alpha = 1f;
	float mValue;

	public float scrollValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (onChange != null) onChange(this);
		}
	}

	void OnPress(bool pressed) { if (!pressed && onEnd != null) onEnd(this); }
}

/// <summary>
/// The panel on this object. InitFirstPosition keeps the object's local position and the panel's clip range;
/// ResetFirstPosition puts them back (keeping them first if none were kept).
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	UIPanel mPanel;
	Vector3 mFirstPos;
	Vector4 mFirstClip;
	bool mHasFirst;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	/// <summary>The box around the child widgets in this object's space (each sized by its localScale).</summary>
	public Bounds bounds
	{
		get
		{
			UIWidget[] ws = GetComponentsInChildren<UIWidget>(false);
			if (ws.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (UIWidget w in ws)
			{
				Vector3 p = NGUIMath.PositionIn(w.cachedTransform, transform);
				Vector3 s = w.cachedTransform.localScale;
				float hx = Mathf.Abs(s.x) * 0.5f, hy = Mathf.Abs(s.y) * 0.5f;
				x0 = Mathf.Min(x0, p.x - hx); x1 = Mathf.Max(x1, p.x + hx);
				y0 = Mathf.Min(y0, p.y - hy); y1 = Mathf.Max(y1, p.y + hy);
			}
			return new Bounds(new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, 0f), new Vector3(x1 - x0, y1 - y0, 0f));
		}
	}

	public void InitFirstPosition()
	{
		mFirstPos = transform.localPosition;
		mFirstClip = panel != null ? panel.clipRange : new Vector4();
		mHasFirst = true;
	}

	public void ResetFirstPosition()
	{
		if (!mHasFirst) { InitFirstPosition(); return; }
		transform.localPosition = mFirstPos;
		if (panel != null) panel.clipRange = mFirstClip;
	}

	/// <summary>Nothing to restrict: without geometry the content never leaves the panel.</summary>
	public void ResetPosition() { }
}

public class IgnoreTimeScale : MonoBehaviour
{
	float mTime = -1f;

	/// <summary>Real seconds since the previous call (0 on the first).</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float delta = mTime < 0f ? 0f : Mathf.Max(0f, now - mTime);
		mTime = now;
		return delta;
	}
}
