/*
 * Forwards button press, release and click callbacks to the current scene's OnMessage, with a
 * fixed message id and the button's GameObject. A null object or no current scene is ignored.
 */
using UnityEngine;

public class SceneButton : MonoBehaviour
{
	public const int MSG_SCENEBTN_PRESS = 1000000;
	public const int MSG_SCENEBTN_RELEASE = 1000001;
	public const int MSG_SCENEBTN_CLICK = 1000002;

	// Press
	protected void OnSBtnPress(GameObject go)
	{
		if (null == go)
			return;

		Scene scene = SceneManager.GetCurrentScene();

		if (null != scene)
			scene.OnMessage(MSG_SCENEBTN_PRESS, go);
	}

	// Realease
	protected void OnSBtnRelease(GameObject go)
	{
		if (null == go)
			return;

		Scene scene = SceneManager.GetCurrentScene();

		if (null != scene)
			scene.OnMessage(MSG_SCENEBTN_RELEASE, go);
	}

	// Click
	protected void OnSBtnClick(GameObject go)
	{
		if (null == go)
			return;

		Scene scene = SceneManager.GetCurrentScene();

		if (null != scene)
			scene.OnMessage(MSG_SCENEBTN_CLICK, go);
	}
}
