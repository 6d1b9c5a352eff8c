/// <summary>
/// シーン履歴
/// </summary>
public static class SceneHistory
{
	/// <summary>
	/// 前のシーンを保持しておくためのクラス
	/// </summary>
	private class PrevSceneInfo
	{
		/// <summary>
		/// A snapshot of the scene that was current when another scene was opened: its id, its GC
		/// flag and the parameters it was opened with.
		/// </summary>
		public int SceneId;
		public bool IsUpdateGC;
		public object[] Params;

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public PrevSceneInfo(int sceneId, bool isUpdateGC, object[] params_)
		{
			SceneId = sceneId;
			IsUpdateGC = isUpdateGC;
			Params = params_;
		}
	}


	/// <summary>
	/// 履歴の起点となるシーン
	/// </summary>
	private const int SCENEID_ROOT = GameDefine.ENUM_SCENE_MAIN_MENU;

	/// <summary>
	/// シーンの履歴
	/// </summary>
	private static Memento PrevList = new Memento(SCENEID_ROOT, 1);  // 全く履歴を残していないとき、何処に行けば良いのか。

	/// <summary>
	/// 終了確認ダイアログのコールバック
	/// </summary>
	private static CommonPopup.OnResultCallback ExitPopupCallback;

	
	/// <summary>
	/// シーンの履歴を残しつつ画面遷移
	/// </summary>
	public static void OpenSceneAndSaveHistory(int sceneId, bool updateGC = false, params object[] param)
	{
		// Nothing is pushed when the target is the root scene or is already current. Otherwise the
		// current scene is saved so that OpenPrevScene can reopen it with the same GC flag and
		// parameters.
		if (SCENEID_ROOT != sceneId &&
		    SceneManager.CurrentSceneId != sceneId)
		{
			PrevList.Push(new PrevSceneInfo(SceneManager.CurrentSceneId, SceneManager.IsUpdateGC, SceneManager.SceneParam));
		}
		SceneManager.OpenScene(sceneId, updateGC, param);
	}


	/// <summary>
	/// 前のシーンに戻る
	/// </summary>
	public static void OpenPrevScene()
	{
		// There are three cases. While PrevList.Focus is above zero, Undo(true) pops the latest
		// snapshot and that scene is reopened. With no history and an id above the root's, the
		// root is opened with GC on. Otherwise a quit prompt is shown.
		if (0 < PrevList.Focus)
		{
			CommonSfxs.Play(CommonSfxs.ID.Esc);
            Memento.Capture c = PrevList.Undo(true);
            // The first data item of the capture is always the PrevSceneInfo pushed by
            // OpenSceneAndSaveHistory.
            PrevSceneInfo psi = (PrevSceneInfo)c.Datas[0];
            SceneManager.OpenScene(psi.SceneId, psi.IsUpdateGC, psi.Params);
		}
		else if (SCENEID_ROOT < SceneManager.CurrentSceneId)
		{
			CommonSfxs.Play(CommonSfxs.ID.Esc);
			SceneManager.OpenScene(SCENEID_ROOT, true);
		}
		else
		{
			// Only the Yes result quits the application. Choosing No leaves the current scene as
			// it is.
			CommonPopup.OpenTwoBtnEx(0, null, null, StringTable.Inst[StringTable.ID.COMMON_MB_015_EXIT], true, true, true, true, true, false, true,
				StringTable.Inst[StringTable.ID.COMMON_MB_003_YES],
				StringTable.Inst[StringTable.ID.COMMON_MB_004_NO],
				(CommonPopup.PopupData x) =>
				{
					if (x.ok) UnityEngine.Application.Quit();
				});
		}
	}
	
	
	/// <summary>
	/// 履歴を明示的に削除
	/// </summary>
	public static void ClearHistory()
	{
		PrevList.Clear();
	}
}
