/*
 * Computes scale rates between the current screen and a design size and applies them to NGUI
 * transforms. FireUpdate derives width, height, min, max, mean and aspect-based rates and packs
 * them into ScaleVector, one entry for each OPTION value in order. Reposition and Resize look up
 * an entry and scale a transform's offset from a center and its local scale. ResetDragPanel and
 * ResetCircularDragPanel apply the same to a panel's clip range, its children and its label
 * widths. FireUpdate has to run first, through Awake or a direct call, and its values reflect the
 * screen size at the moment it ran.
 */
using UnityEngine;


/// <summary>
/// UI画面管理
/// </summary>
public class NGUIScreen : MonoBehaviour
{
	/// <summary>
	/// 座標とサイズの変更オプション
	/// </summary>
	public enum OPTION
	{
		/// <summary>
		/// Each value indexes ScaleVector, so the order here has to match the order of the entries
		/// built in FireUpdate.
		/// </summary>
		Default,				// 割合
		DefaultUsingZWithMiddle,// 割合（Zはmiddle）
		DefaultUsingZWithMin,	// 割合（Zはmin）
		DefaultUsingZWithMax,	// 割合（Zはmax）
		DefaultUsingZWithWidth,	// 割合（Zはwidth）
		DefaultUsingZWithHeight,// 割合（Zはheight）
		Width,					// width
		ForceWidth,				// widthを無理矢理適用
		ForceWidthUsingZ,		// widthを無理矢理適用（Zのみ1）
		Height,					// height
		ForceHeight,			// heightを無理矢理適用
		ForceHeightUsingZ,		// heightを無理矢理適用（Zのみ1）
		Min,					// min
		MinUsingZ,				// min（Zのみ1）
		Max,					// max
		MaxUsingZ,				// max（Zのみ1）
		Middle,					// middle
		MiddleUsingZ,			// middle（Zのみ1）
		AspectRatio,			// アスペクト比に合わせて
		AspectRatioUsingZ,		// アスペクト比に合わせて（Zのみ1）
		MaxNum,
	}

	/// <summary>
	/// 唯一のインスタンス
	/// </summary>
	public static NGUIScreen Inst{ get; protected set; }
	
	public UIRoot		Root;			// UIルート
	public GameObject	RootObj;		// ルートオブジェクト
	public Transform	RootTrans;		// 一番親のTrans
	public Vector3		RootPosition{ get; protected set; }
	
	public Camera		Camera;			// カメラ
	public UICamera		CameraUI;		// UIカメラ
	public Transform	CameraTrans;	// カメラTrans
	
	/// <summary>
	/// This is the design resolution the rates compare against; e.g. a screen 2048 wide gives
	/// RateScaleWidth 2.
	/// </summary>
	public int			ManualWidth		= 1024;	// 幅
	public int			ManualHeight	= 768;	// 高さ
	public float		AspectRatioManual{ get; protected set; }	// アスペクト比
	
	public float		AspectRatioCurrent{ get; protected set; }	// アスペクト比
	public float		AspectRatioGap{ get; protected set; }		// 理想アスペクト比
	public float		AspectRatioMinimum{ get; protected set; }	// 最低アスペクト比（横長）
	public bool			IsAspectRatioScale{ get; protected set; }	// アスペクト比を保持するか
	public bool			IsAspectRatioMinimumTargetX{ get; protected set; } // アスペクト比の最低は何で比較するか
	public float		RateScaleWidth{ get; protected set; }			// 幅基準
	public float		RateScaleHeight{ get; protected set; }			// 高さ基準
	public float		RateScaleMin{ get; protected set; }				// 縮小比率
	public float		RateScaleMax{ get; protected set; }				// 拡大比率
	public float		RateScaleMiddle{ get; protected set; }			// 平均比率
	public float		RateScaleAspectRatio{ get; protected set; }		// アスペクト比
	public float		RateScaleMinimumAspectRatio{ get; protected set; }	// 最低限のアスペクト比
	
	/// <summary>
	/// These define AspectRatioMinimum, 960/640 = 1.5.
	/// </summary>
	public int			MinimumWidth	= 960;
	public int			MinimumHeight	= 640;
	
	/// <summary>
	/// It holds 20 entries, indexed by OPTION.
	/// </summary>
	public Vector3[]	ScaleVector{ get; protected set; }	// スケール変更可能なオプションベクター
	

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// このインスタンスが挿入された場合は自動アドレッシングする
		if (Application.isPlaying)
			Inst = this;
		
		// ---------------
		// 更新
		// ---------------
		FireUpdate();
	}
	

	/// <summary>
	/// 更新
	/// </summary>
	public void FireUpdate()
	{	
		// ---------------
		// 基本情報設定
		// ---------------
		RootPosition		= RootTrans.position;
		// The design aspect for the default 1024 by 768 is 1.333.
		AspectRatioManual	= (float)ManualWidth / (float)ManualHeight;
		AspectRatioCurrent	= (float)Screen.width / (float)Screen.height;
		AspectRatioGap		= Mathf.Abs(AspectRatioManual - AspectRatioCurrent);

		// With a 1136 by 640 screen: width rate 1.109, height rate 0.833, min 0.833, max 1.109,
		// middle 0.971, current aspect 1.775 and aspect rate 1.775/1.333 = 1.331.
		RateScaleWidth		= (float)Screen.width / (float)ManualWidth;
		RateScaleHeight		= (float)Screen.height / (float)ManualHeight;
		RateScaleMin		= Mathf.Min(RateScaleWidth, RateScaleHeight);
		RateScaleMax		= Mathf.Max(RateScaleWidth, RateScaleHeight);
		RateScaleMiddle		= (RateScaleWidth + RateScaleHeight) * 0.5f;
		RateScaleAspectRatio= AspectRatioCurrent / AspectRatioManual;
		AspectRatioMinimum	= (float)MinimumWidth / (float)MinimumHeight;
		// The design aspect 1.333 is below 1.5, so TargetX is false and scaling applies when the
		// current aspect is above 1.5; at 1136 by 640, 1.775 is, so the minimum-aspect rate is
		// 640/640 = 1.0.
		IsAspectRatioMinimumTargetX = (AspectRatioManual > AspectRatioMinimum);
		IsAspectRatioScale			= IsAspectRatioMinimumTargetX ?
										(AspectRatioCurrent < AspectRatioMinimum) :
										(AspectRatioCurrent > AspectRatioMinimum);
		// When the limit is not crossed, the rate falls back to height over ManualHeight for
		// TargetX and otherwise to width over ManualWidth; a 1024 by 768 screen gives 1.0.
		RateScaleMinimumAspectRatio	= IsAspectRatioScale ?
										(IsAspectRatioMinimumTargetX ?
											(float)Screen.width / (float)MinimumWidth :
											(float)Screen.height / (float)MinimumHeight) :
										(IsAspectRatioMinimumTargetX ?
											(float)Screen.height / (float)ManualHeight :
											(float)Screen.width / (float)ManualWidth);
		
		// The first six entries share x and y and differ only in z. The plain Width entry keeps x
		// at 1 and scales y by the width rate, the plain Height entry scales x by the height rate
		// and keeps y at 1, and the UsingZ forms also scale z.
		ScaleVector = new Vector3[]
		{
			new Vector3(RateScaleWidth,	RateScaleHeight, 1.0f),
			new Vector3(RateScaleWidth,	RateScaleHeight, RateScaleMiddle),
			new Vector3(RateScaleWidth,	RateScaleHeight, RateScaleMin),
			new Vector3(RateScaleWidth,	RateScaleHeight, RateScaleMax),
			new Vector3(RateScaleWidth,	RateScaleHeight, RateScaleWidth),
			new Vector3(RateScaleWidth,	RateScaleHeight, RateScaleHeight),
			
			new Vector3(1.0f,			RateScaleWidth, 1.0f),
			new Vector3(RateScaleWidth,	RateScaleWidth, 1.0f),
			new Vector3(RateScaleWidth,	RateScaleWidth, RateScaleWidth),
			
			new Vector3(RateScaleHeight,	1.0f, 1.0f),
			new Vector3(RateScaleHeight,	RateScaleHeight, 1.0f),
			new Vector3(RateScaleHeight,	RateScaleHeight, RateScaleHeight),
			
			new Vector3(RateScaleMin, RateScaleMin, 1.0f),
			new Vector3(RateScaleMin, RateScaleMin, RateScaleMin),
			new Vector3(RateScaleMax, RateScaleMax, 1.0f),
			new Vector3(RateScaleMax, RateScaleMax, RateScaleMax),
			new Vector3(RateScaleMiddle, RateScaleMiddle, 1.0f),
			new Vector3(RateScaleMiddle, RateScaleMiddle, RateScaleMiddle),
			new Vector3(RateScaleMinimumAspectRatio, RateScaleMinimumAspectRatio, 1.0f),
			new Vector3(RateScaleMinimumAspectRatio, RateScaleMinimumAspectRatio, RateScaleMinimumAspectRatio),
		};
	}
	

	/// <summary>
	/// 再配置
	/// </summary>
	public void Reposition(Transform t, Vector3 cenPos, OPTION option)
	{
		// MaxNum, or any value outside the enum, indexes past the array and throws.
		Vector3 v = this.ScaleVector[(int)option];
		FireReposition(t, cenPos, v);
	}
	/// <summary>
	/// 再配置
	/// </summary>
	public void FireReposition(Transform t, Vector3 cenPos, Vector3 scaleVector)
	{
		// Only the offset's x and y are scaled and z stays; e.g. (100,50,0) around the origin with
		// rates (1.109,0.833) moves to (110.9,41.7,0).
		Vector3 v = t.position - cenPos;
		v.x *= scaleVector.x;
		v.y *= scaleVector.y;
		// The new position is already in world space, so the parent's rotation is not applied to
		// it.
		t.position = cenPos + v;
	}
	

	/// <summary>
	/// 再サイズ
	/// </summary>
	public void Resize(Transform t, bool absolute, OPTION option)
	{
		Vector3 v = this.ScaleVector[(int)option];
		FireResize(t, absolute, v);
	}
	/// <summary>
	/// 再サイズ
	/// </summary>
	public void FireResize(Transform t, bool absolute, Vector3 scaleVector)
	{
		Vector3 localScale = t.localScale;
		// The scaled local scale is rotated by the parent's world rotation, or left as it is when
		// there is no parent.
		Quaternion inv = t.parent ? t.parent.rotation : Quaternion.identity;
		Vector3 vb = inv * new Vector3(
			localScale.x * scaleVector.x,
			localScale.y * scaleVector.y,
			localScale.z * scaleVector.z);
		// Rotation can flip signs, e.g. a 180 degree turn about z negates x and y, so absolute
		// keeps the x and y scale positive; z is left as rotated.
		if (absolute)
		{
			vb.x = Mathf.Abs(vb.x);
			vb.y = Mathf.Abs(vb.y);
		}
		t.localScale = vb;
	}

	/// <summary>
	/// 再配置／再サイズ
	/// </summary>
	public void RepositionAndResize(Transform t, Vector3 cenPos, bool absolute, OPTION option)
	{
		Reposition(t, cenPos, option);
		Resize(t, absolute, option);
	}
	

	/// <summary>
	/// ドラッグ可能なパネルの再設定
	/// </summary>
	public void ResetDragPanel(UIDraggablePanel dp, OPTION option)
	{
		// パネル
		UIPanel panel = dp.panel;
		Vector4 cr = panel.clipRange;
		// Converting to Vector2 drops the z rate; x and z of the clip range scale by the
		// horizontal rate, y and w by the vertical one.
		Vector2 v = this.ScaleVector[(int)option];
		panel.clipRange = new Vector4(cr.x * v.x, cr.y * v.y, cr.z * v.x, cr.w * v.y);

		Transform tran		= dp.transform;
		// The position is taken before the panel moves, so children spread around the panel's old
		// position; moving the panel afterwards carries them along as its children.
		Vector3 centerPos	= tran.position;
		
		// 子全て
		Transform t;
		for (int i = 0, max = tran.childCount; i < max; i++)
		{
			t = tran.GetChild(i);
			
			// ラベルで行間がある場合はここで
			UILabel label = t.GetComponent<UILabel>();
			// A lineWidth of 0 is left at 0.
			if (label && label.lineWidth != 0)
				label.lineWidth = (int)(label.lineWidth * v.x);
			
			// After this loop, the panel itself moves relative to the RootPosition of Inst, and
			// InitFirstPosition then runs at its new place.
			RepositionAndResize(t, centerPos, true, option);
		}
		
		// 一番親のitemスクロールを移動
		Reposition(tran, NGUIScreen.Inst.RootPosition, option);
		// 再度位置復帰戻し可能にする
		dp.InitFirstPosition();
	}
	
	
	/// <summary>
	/// 円形パネルの再設定
	/// </summary>
	public void ResetCircularDragPanel(UIDraggableCircularPanel cp, OPTION option)
	{
		// 再生成しないと親クラスにイジられてしまう
		cp.Awake();
		
		UIPanel panel = cp.Panel;
		Vector4 cr = panel.clipRange;
		
		Transform tran	= panel.transform;
		
		// Unlike ResetDragPanel, the panel moves first here, so centerPos below is its new
		// position.
		Reposition(tran, RootPosition, option);
		
		Vector2 v = this.ScaleVector[(int)option];
		panel.clipRange = new Vector4(
			UIDraggableCircularPanel.FloatToInt( cr.x * v.x ),
			UIDraggableCircularPanel.FloatToInt( cr.y * v.y ),
			UIDraggableCircularPanel.FloatToInt( cr.z * v.x ),
			UIDraggableCircularPanel.FloatToInt( cr.w * v.y ));
		
		// The base transform is repositioned around this new center, while its children are only
		// resized and keep their placement relative to it.
		Vector3 centerPos = tran.position;
		
		// 基本位置
		Reposition(cp.BasePositionTransfrom, centerPos, option);
		// 円形パーツ
		int max = cp.BasePositionTransfrom.childCount;
		for (int i = 0; i < max; i++)
		{
			Resize(cp.BasePositionTransfrom.GetChild(i), true, option);
		}
		
		// スクロール回数
		Vector2 rotate = (cp.BasePositionTransfrom.localRotation * v);
		float size = rotate.x;
		cp.ViewSize = UIDraggableCircularPanel.FloatToInt( cp.ViewSize * size );
		cp.ItemSize = UIDraggableCircularPanel.FloatToInt( cp.ItemSize * size );
		// ResetSize runs on the new sizes; SetItemCount then runs only when there are items,
		// keeping the current scroll position.
		cp.ResetSize();
		
		// 位置修正を含め再設定
		if (0 < cp.ItemCount)
			cp.SetItemCount(
				cp.ItemCount,
				cp.CurrentScrollPosition,
				true);
		
		
		// 子
		Transform child;
		for (int i = 0, max2 = tran.childCount; i < max2; i++)
		{
			child = tran.GetChild(i);
			
			// The base transform was handled above, so it is skipped here.
			if (cp.BasePositionTransfrom == child)
			{
				continue;
			}
			
			// ラベルで行間がある場合はここで
			UILabel label = child.GetComponent<UILabel>();
			if (label && label.lineWidth != 0)
				label.lineWidth = (int)(label.lineWidth * v.x);
			
			RepositionAndResize(child, centerPos, true, option);
		}
	}
}
