using System;
using UnityEngine;

/// <summary>
/// オプションシーンのコンフィグ
/// </summary>
public class OptionSceneConfig : SceneUnityConfig {
/// <summary>
/// Values index CellList directly, so CellList must hold one entry per value in this order, and
/// MaxNum is a count, not a cell.
/// </summary>
public enum CELL
{
	_00_Tutorial,
	_01_Vibrate,
	_02_Sound,
	_03_LowOption,
	_04_Calibration,
	_05_Credit,
	_06_Coupon,
	_07_Recomended,
	_08_FanPage,
	_09_Feed,
	_10_3ZA,//シリアルコード
	_11_Id,//IDコピー機能
	_12_AccessTerms,
	_13_MusicData,
	_14_Mail,
	MaxNum
}

    /// <summary>
    /// オプションパネル
    /// </summary>
    public UIPanel OptionPanel;
    /// <summary>
    /// オプション項目リストのドラッグパネル
    /// </summary>
    public UIDraggablePanel OptionDragPanel;
    /// <summary>
    /// クレジットパネル
    /// </summary>
    public UIPanel CreditPanel;
    /// <summary>
    /// クレジット項目リストのドラッグパネル
    /// </summary>
    public UIDraggablePanel CreditDragPanel;
    /// <summary>
    /// チュートリアルボタン
    /// </summary>
    public GameObject BtnTutorial;
    /// <summary>
    /// 振動ON/OFFボタン
    /// </summary>
    public UISwitch SwcVib;
    /// <summary>
    /// 音ON/OFFボタン
    /// </summary>
    public UISwitch SwcSound;
    /// <summary>
	/// 低画質ON/OFFボタン
    /// </summary>
    public UISwitch SwcVideo;
    /// <summary>
	/// キー音ON/OFFボタン
    /// </summary>
    public UISwitch SwcKeySound;
    /// <summary>
	/// フィード通知ON/OFFボタン
    /// </summary>
    public UISwitch SwcKakaoFeed;
    /// <summary>
	/// データ移行ON/OFFボタン
    /// </summary>
    public UISwitch Swc3Za;
    /// <summary>
    /// 補正スライダー
    /// </summary>
    public UISlider SliderCalibration;
    /// <summary>
    /// 補正値テキスト
    /// </summary>
    public UILabel TextCalibration;
    /// <summary>
	/// プライベート写真管理ボタン
    /// </summary>
    public UIButton BtnPmng;
    public UILabel TextPmng;
    /// <summary>
    /// 音姫をフェイスブックに共有ボタン
    /// </summary>
    public UIButton BtnFb;
    public UILabel TextFb;
    /// <summary>
    /// クレジットボタン
    /// </summary>
    public UIButton BtnCredit;
    /// <summary>
    /// クレジット閉じるボタン
    /// </summary>
    public GameObject BtnCreditClose;
    /// <summary>
    /// 戻るボタン
    /// </summary>
    public UIImageButton BtnBack;
    public GameObject BtnKakaoUnregi;
    /// <summary>
    /// ログアウトボタン
    /// </summary>
    public GameObject BtnKakaoLogout;
    /// <summary>
    /// ユーザーIDの表示テキストラベル
    /// </summary>
    public UILabel KakaoUserID;
    /// <summary>
    /// 紹介コードボタン
    /// </summary>
    public GameObject BtnCoupon;
    /// <summary>
    /// アクセス利用規約ボタン
    /// </summary>
    public GameObject BtnAccessTerms;
    /// <summary>
    /// プライバシーポリシーボタン;
    /// </summary>
    public GameObject BtnPrivacyPolicy;
    /// <summary>
    /// 運用ポリシーボタン;
    /// </summary>
    public GameObject BtnOperatingPolicy;
    /// <summary>
	/// 各 窓をひらくボタンのデータ
    /// </summary>
    public BtnAccessTermsData[] DataAccessTerms;
    /// <summary>
    /// お友達紹介機能ボタン
    /// </summary>
    public GameObject BtnRecommend;
    /// <summary>
    /// 紹介コードの表示テキストラベル
    /// </summary>
    public UILabel RecomendCode;
    /// <summary>
	/// データ転送ボタン
    /// </summary>
    public GameObject BtnLowGame;
    /// <summary>
    /// 低品質モード
    /// </summary>
    public GameObject LowGamePopup;
    /// <summary>
	/// 低品質モード解除ボタン
    /// </summary>
    public GameObject BtnLowGamePopupExit;
	/// <summary>
	/// メールでお問い合わせ
	/// </summary>
    public GameObject BtnMail;
    /// <summary>
    /// 先頭Cellの座標
    /// </summary>
    public Vector3 CellStartPos;
    /// <summary>
    /// 順番を並び替えできるCell情報の配列
    /// </summary>
    public CellInfo[] CellList;
	
	/// <summary>
	/// Not read anywhere in this class; Sorting runs on every OnAwake regardless.
	/// </summary>
	public bool testSorting = false;

    /// <summary>
    /// 全体のY座標の深度を取得する
    /// </summary>
    public float CellHeightAll { get; private set; }

    /// <summary>
    /// 各 窓をひらくボタンのデータ
    /// </summary>
    [Serializable]
    public class BtnAccessTermsData
    {
        public GameObject select;
        public GameObject deselect;
        public UILabel btnTitle;
        public string textPath;
    }

    /// <summary>
    /// One reorderable row: Height is how far the next enabled row is pushed down, and a disabled
    /// row takes no space.
    /// </summary>
    [Serializable]
    public class CellInfo
    {
		public Transform t;
		public float	Height;
		public bool		Enabled = true;
    }

    /// <summary>
    /// 情報の初期化
    /// </summary>
    protected override void OnAwake()
    {
		// Every access-terms button starts in its deselected look before any row is laid out.
		for( int iLoop = 0, iMax = DataAccessTerms.Length; iLoop < iMax; iLoop++ )
        {
			DataAccessTerms[iLoop].select.SetActive( false );
			DataAccessTerms[iLoop].deselect.SetActive( true );
		}
		Sorting();
    }

	//順番を並び替える
	public void	Sorting()
	{
		// These two rows are forced off on every call, so a value set in the inspector for them
		// never survives Sorting.
		CellList[(int)CELL._08_FanPage].Enabled = false;
		CellList[(int)CELL._13_MusicData].Enabled = false;
		CellHeightAll = 0;
		for( int iLoop = 0, iMax = CellList.Length; iLoop < iMax; iLoop++ )
		{
			CellInfo	Info = CellList[iLoop];
			
			// Empty slots or rows with no transform are skipped and add no height, so the rows
			// after them close the gap.
			if( null == Info || null == Info.t )
			{
				continue;
			}

			if( Info.Enabled != Info.t.gameObject.activeSelf )
			{
				Info.t.gameObject.SetActive(Info.Enabled);
			}

			if( false == Info.Enabled )
			{
				// Hidden rows are parked at the start position; they do not affect CellHeightAll.
				Info.t.localPosition = CellStartPos;
			}
			else
			{
				// Rows stack downward: with heights 100, 80 and 120, they land at start y, y-100
				// and y-180, and CellHeightAll ends at 300.
				Vector3	Pos = CellStartPos;
						Pos.y -= CellHeightAll;
				
				CellHeightAll += Info.Height;

				Info.t.localPosition = Pos;
			}
		}

		// The drag panel is reset after relayout so its scroll bounds match the new total height.
		OptionDragPanel.ResetPosition();
		OptionDragPanel.panel.Refresh();
	}
}
