/*
 * Singleton spinning indicator with an optional blind and click lock. Load reuses the cached
 * instance, then adopts one already under the NGUI camera, and only as a last step instantiates
 * the prefab. Open and OpenEx show it, and Close hides it. The click lock is paired with
 * SceneUnity.LockInput: input is locked when a locking open starts from the closed state, and
 * unlocked on Close if the lock object is active.
 */
using System;
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
	public Transform Circle;
	public GameObject Blind;
	public GameObject ClickLock;
	//---------------------------

	protected static LoadingIndicator Inst = null;

	public static bool IsOpened
	{
		get
		{
			return IsLoaded && Inst.gameObject.activeSelf;
		}
	}

	public static bool IsLoaded
	{
		get
		{
			return null != Inst;
		}
	}
	//------------------------------------

	protected static LoadingIndicator Load()
	{
		if (Inst)
			return Inst;

		// Find
		Transform t = NGUIScreen.Inst.CameraTrans.Find("LoadingIndicator");

		// An indicator found under the camera is adopted as it is, skipping the positioning and
		// resizing below.
		if (t)
			return Inst = t.GetComponent<LoadingIndicator>();

		// Load model
		UnityEngine.Object obj = ResourcesLoader.Load("Prefabs/CommonWindow/LoadingIndicator");

		Inst = ((GameObject)UnityEngine.Object.Instantiate(obj, Vector3.zero, Quaternion.identity)).GetComponent<LoadingIndicator>();
		Inst.transform.name = "LoadingIndicator";

		// Initialize
		Inst.transform.parent = NGUIScreen.Inst.CameraTrans;
		// Keeps the prefab's own local position, now relative to the camera.
		Inst.transform.localPosition = ((GameObject)obj).transform.localPosition;
		Inst.transform.localScale = Vector3.one;


		NGUIScreen.Inst.Resize(Inst.Circle, true, GameDefine.ScreenOptionUsingZ);

		return Inst;
	}
	//------------------------------------

	public static bool Destroy()
	{
		// Close runs first so any input lock is released before the object is destroyed.
		Close();

		if (Inst)
		{
			try
			{
				UnityEngine.Object.Destroy(Inst.gameObject);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogWarning(ex);
			}

			Inst = null;
			return true;
		}

		// With no cached instance, a scene-wide search by name still removes a stray indicator;
		// Inst stays null in this branch.
		GameObject obj = GameObject.Find("LoadingIndicator");

		if (obj)
		{
			LoadingIndicator li = obj.GetComponent<LoadingIndicator>();

			if (li)
			{
				try
				{
					UnityEngine.Object.Destroy(li.gameObject);
				}
				catch (Exception ex)
				{
					UnityEngine.Debug.LogWarning(ex);
				}

				return true;
			}
		}

		return false;
	}
	//------------------------------------

	public enum OverWrite { KeepOther, }	// KeepOther: an indicator already open keeps its own settings
	public enum BackGround { UseAlpha, }	// UseAlpha: the half-transparent blind is shown behind the circle
	public static void Open(OverWrite overWrite, BackGround backGround)
	{
		// With KeepOther, an indicator that is already open is left untouched; otherwise it opens
		// with the chosen blind and the lock always on.
		if (OverWrite.KeepOther == overWrite && IsOpened)
			return;
		Open(BackGround.UseAlpha == backGround, true);
	}
	//----

	public static void Open(bool useBlind, bool useLock = true)
	{
		if (!IsLoaded)
			Load();

		bool isAlreadyOpened = IsOpened;

		Inst.gameObject.SetActive(true);
		Inst.animation.Play();
		Inst.Blind.SetActive(useBlind);
		Inst.Circle.localPosition = new Vector3(0f, 0f, -1f);
		// The lock stays on if it is requested, or if an already-open indicator had it, so a later
		// non-locking open never removes an earlier lock.
		Inst.ClickLock.SetActive(useLock || (isAlreadyOpened && Inst.ClickLock.activeSelf));

		// LockInput(true) is called only on the closed-to-open change, so repeated opens do not
		// stack locks against the single unlock in Close.
		if (useLock && !isAlreadyOpened)
			SceneUnity.LockInput(true);
	}
	//----

	public static void OpenEx(bool useBlind, bool useLock, Vector2 pos)
	{
		if (!IsLoaded)
			Load();
		
		bool isAlreadyOpened = IsOpened;

		Inst.gameObject.SetActive(true);
		Inst.animation.Play();
		Inst.Blind.SetActive(useBlind);
		// The circle is placed at pos before the screen reposition adjusts it.
		Inst.Circle.localPosition = new Vector3(pos.x, pos.y, -1f);
		NGUIScreen.Inst.Reposition(Inst.Circle, NGUIScreen.Inst.RootPosition, GameDefine.ScreenOption);
		Inst.ClickLock.SetActive(useLock || (isAlreadyOpened && Inst.ClickLock.activeSelf));
		
		if (useLock && !isAlreadyOpened)
			SceneUnity.LockInput(true);
	}
	//------------------------------------

	public static bool Close()
	{
		if (!IsOpened)
			return false;

		Inst.gameObject.SetActive(false);

		if (Inst.ClickLock.activeSelf)
			SceneUnity.LockInput(false);

		return true;
	}

	public static Vector2 CurPos
	{
		get
		{
			// Returns zero when no indicator or circle exists; otherwise returns the circle's
			// local position with z dropped.
			if (Inst && Inst.Circle)
				return Inst.Circle.localPosition;

			return Vector2.zero;
		}
	}
}
