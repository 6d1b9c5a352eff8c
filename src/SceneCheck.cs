/*
 * Turns a checkbox change into one of four scene messages and sends it to the scene SceneManager
 * reports as current, with this component's GameObject as the data. Nothing is sent while no scene
 * is current.
 */
using UnityEngine;

/// <summary>
/// 有効無効チェックボックス
/// </summary>
public class SceneCheck : MonoBehaviour
{
	/// <summary>オンメッセージ：チェック</summary>
	public const int MSG_SCENECHK_CHECKED = 1000200;
	/// <summary>オンメッセージ：未チェック</summary>
	public const int MSG_SCENECHK_UNCHECKED = 1000201;
	/// <summary>オンメッセージ：自動でチェック</summary>
	public const int MSG_SCENECHK_AUTO_CHECKED = 1000202;
	/// <summary>オンメッセージ：自動で未チェック</summary>
	public const int MSG_SCENECHK_AUTO_UNCHECKED = 1000203;
	
	
	/// <summary>
	/// Uiチェックボックスからのコールバック
	/// </summary>
	protected void OnSceneChkActivate(UICheckbox.FLAG flag)
	{
		Scene scene = SceneManager.GetCurrentScene();
		if (null != scene)
		{
			int what;
			// Changes flagged as coming from the inspector use the AUTO pair of messages, and all
			// other changes use the plain pair. CURRENT_IS_ON then picks checked or unchecked.
			if (0 != (flag & UICheckbox.FLAG.FROM_INSPECTOR))
			{
				what = (0 != (flag & UICheckbox.FLAG.CURRENT_IS_ON)) ? MSG_SCENECHK_AUTO_CHECKED : MSG_SCENECHK_AUTO_UNCHECKED;
			}
			else
			{
				what = (0 != (flag & UICheckbox.FLAG.CURRENT_IS_ON)) ? MSG_SCENECHK_CHECKED : MSG_SCENECHK_UNCHECKED;
			}
			scene.OnMessage(what, gameObject);
		}
	}
}
