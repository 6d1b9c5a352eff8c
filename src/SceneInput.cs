/*
 * Sends a submitted text entry to the current scene as one MSG_SCENEINPUT_SUMMIT message. Every
 * submit reuses a single InputEvent that pairs this GameObject's UIInput with the latest text, so
 * the receiver sees that object overwritten on the next submit.
 */
using UnityEngine;


/// <summary>
/// 文字入力が行われたことのお知らせ
/// </summary>
public class SceneInput : MonoBehaviour
{
	/// <summary>オンメッセージ：入力確定</summary>
	public const int MSG_SCENEINPUT_SUMMIT = 1000500;

	
	public class InputEvent
	{
		public UIInput input;
		public string text;
	}

	
	/// <summary>
	/// キャッシュ
	/// </summary>
	protected InputEvent InputEventCache = new InputEvent();
	
	
	/// <summary>
	/// 入力終了コールバック
	/// </summary>
	protected void OnSubmit(string text)
	{
		// The UIInput is also looked up here in case OnSubmit runs before Start has filled the
		// cache.
		if (null == InputEventCache.input)
		{
			InputEventCache.input = GetComponent<UIInput>();
		}
		InputEventCache.text = text;
		Scene scene = SceneManager.GetCurrentScene();
		if (null != scene) scene.OnMessage(MSG_SCENEINPUT_SUMMIT, InputEventCache);
	}


	private void Start()
	{
		InputEventCache.input = GetComponent<UIInput>();
	}
}
