/*
 * Moves a target transform while it is dragged, keeping it inside a bounds rectangle on the axes
 * enabled by UseX and UseY. Each rectangle comes from a transform's world position and lossyScale,
 * which is read as its size, shifted from the pivot to the center. With no Bounds, a rectangle
 * around the origin, 2 high and 2×NGUIPosition.AspectRatio wide, is used. OnPress tracks press and
 * release and fires the start and drop callbacks. OnDrag turns the NGUI delta into world space,
 * clamps it through SetWorldPosition and fires the dragging callback.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
/// <summary>
/// ドラッグ&ドロップ対象の移動を担当するコンポーネント
/// </summary>
[ExecuteInEditMode()]
[AddComponentMenu("NGUI/Interaction/Drag And Drop")]
// ReSharper disable once CheckNamespace
public class UIDragAndDrop : MonoBehaviour
{
	public Transform			Target			= null;
	public Transform			Bounds			= null;
	public UIWidget.Pivot		TargetPivot		= UIWidget.Pivot.Center;
	public UIWidget.Pivot		BoundsPivot		= UIWidget.Pivot.Center;
	public bool					UseX			= true;
	public bool					UseY			= true;
	
	public float				DragHoldDistance;
	
	public OnEventCallback		OnEventDragStart;
	public OnEventCallback		OnEventDragging;
	public OnEventCallback		OnEventDrop;
	
	public Collider[]			TargetColliders 	{ get; protected set; }
	public bool					IsPressed		{ get; protected set; }
	public bool					IsDragStart		{ get; protected set; }
	public bool					IsDragHold		{ get; protected set; }
	/// <summary>
	/// Gives the target's place within the free travel of the bounds on each enabled axis: 0 at the
	/// low edge, 1 at the high edge; a disabled axis reads 0. Example: bounds xMin 0, width 10, and
	/// a target of width 2 at xMin 4 give 4 / 8 = 0.5.
	/// </summary>
	public Vector2 NormalizedPos
	{
		get
		{
			var tr = TargetRect;
			var br = BoundsRect;
			
			return new Vector2(  UseX ? (tr.xMin - br.xMin) / (br.width  - tr.width )
			                   : 0f
			                   ,  UseY ? (tr.yMin - br.yMin) / (br.height - tr.height)
			                      : 0f);
		}
		set
		{
			// Clamps to 0..1 and places the target's center that far across the free travel. It
			// then converts the center back to the pivot point and writes only the enabled axes,
			// keeping z.
			var np = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
			
			var ts = (Vector2)Target.lossyScale;
			var ts_h = ts * 0.5f;
			var br = BoundsRect;
			
			var cp = new Vector2(    UseX ? br.xMin + ts_h.x + np.x * (br.width  - ts.x) : 0f, 
			                         UseY ? br.yMin + ts_h.y + np.y * (br.height - ts.y) : 0f);
			
			var posWorld = CenterPosToPivotPos(cp, ts, TargetPivot);
			var cur = Target.position;
			Target.position = new Vector3(UseX ? posWorld.x : cur.x, UseY ? posWorld.y : cur.y, cur.z);
		}
	}
	
	public Rect TargetRect
	{
		get
		{
			return MakeCenterRect((Vector2)Target.position, (Vector2)Target.lossyScale, TargetPivot);
		}
	}
	
	public Rect CalcTargetRect(Vector2 worldPos)
	{
		return MakeCenterRect(worldPos, (Vector2)Target.lossyScale, TargetPivot);
	}
	
	/// <summary>
	/// Toggles the component together with the colliders gathered in Awake, so the target's
	/// colliders stop taking input too.
	/// </summary>
	public bool IsEnabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
			if (null != TargetColliders)
			{
				for (int i=0, iend=TargetColliders.Length; i<iend; ++i)
				{
					TargetColliders[i].enabled = value;
				}
			}
		}
	}
	
	public Rect BoundsRect
	{
		get
		{
			if ((bool)Bounds)
			{
				return MakeCenterRect(Bounds.position, Bounds.lossyScale, BoundsPivot);
			}
			return MakeCenterRect(Vector2.zero, 
				                  new Vector2(NGUIPosition.AspectRatio * 2f, 2f), 
				                  UIWidget.Pivot.Center);
		}
	}

	/// <summary>
	/// Defaults the target to this transform and takes pivots from a UIWidget on this object and on
	/// Bounds. It then clamps the starting position into bounds.
	/// </summary>
	void Awake()
	{
		if (null == Target)
		{
			Target = this.transform;
		}
		
		var wd = GetComponent<UIWidget>();
		if (wd)
		{
			TargetPivot = wd.pivot;
		}
		
		TargetColliders = Target.GetComponentsInChildren<Collider>();
		
		if (Bounds)
		{
			var wdb = Bounds.GetComponent<UIWidget>();
			if (wdb)
			{
				BoundsPivot = wdb.pivot;
			}
		}
		
		SetWorldPosition(Target.position);
	}
	
	void Start()
	{

	}

	/// <summary>
	/// Moves a pivot point to the center of a box of the given size, with y growing upward.
	/// Example: TopLeft at (0,0) with size (4,2) gives center (2,-1).
	/// </summary>
	public static Vector2 PivotPosToCenterPos(Vector2 pos, Vector2 size, UIWidget.Pivot pivot)
	{
		if (pivot == UIWidget.Pivot.Center)
		{
			return pos;
		}
		
		if (  pivot ==	UIWidget.Pivot.TopLeft
		   || pivot == 	UIWidget.Pivot.Top
		   || pivot == 	UIWidget.Pivot.TopRight)
		{
			pos.y -= size.y * 0.5f;
		} else if (  pivot ==	UIWidget.Pivot.Bottom
			       || pivot == 	UIWidget.Pivot.BottomLeft
			       || pivot == 	UIWidget.Pivot.BottomRight)
		{
			pos.y += size.y * 0.5f;
		}
		
		if (  pivot ==	UIWidget.Pivot.TopLeft
		   || pivot == 	UIWidget.Pivot.Left
		   || pivot == 	UIWidget.Pivot.BottomLeft)
		{
			pos.x += size.x * 0.5f;
		} else if (  pivot ==	UIWidget.Pivot.Right
			       || pivot == 	UIWidget.Pivot.TopRight
			       || pivot == 	UIWidget.Pivot.BottomRight)
		{
			pos.x -= size.x * 0.5f;
		}
		
		return pos;
	}
	
	/// <summary>
	/// Inverse of PivotPosToCenterPos: center (2,-1), size (4,2) and TopLeft give back (0,0).
	/// </summary>
	public static Vector2 CenterPosToPivotPos(Vector2 cenPos, Vector2 size, UIWidget.Pivot pivot)
	{
		if (pivot == UIWidget.Pivot.Center)
		{
			return cenPos;
		}
		
		if (  pivot ==	UIWidget.Pivot.TopLeft
		   || pivot == 	UIWidget.Pivot.Top
		   || pivot == 	UIWidget.Pivot.TopRight)
		{
			cenPos.y += size.y * 0.5f;
		} else if (  pivot ==	UIWidget.Pivot.Bottom
			       || pivot == 	UIWidget.Pivot.BottomLeft
			       || pivot == 	UIWidget.Pivot.BottomRight)
		{
			cenPos.y -= size.y * 0.5f;
		}
		
		if (  pivot ==	UIWidget.Pivot.TopLeft
		   || pivot == 	UIWidget.Pivot.Left
		   || pivot == 	UIWidget.Pivot.BottomLeft)
		{
			cenPos.x -= size.x * 0.5f;
		} else if (  pivot ==	UIWidget.Pivot.Right
			       || pivot == 	UIWidget.Pivot.TopRight
			       || pivot == 	UIWidget.Pivot.BottomRight)
		{
			cenPos.x += size.x * 0.5f;
		}
		
		return cenPos;
	}
	
	public static Rect MakeCenterRect(Vector2 pos, Vector2 size, UIWidget.Pivot pivot)
	{
		pos		= PivotPosToCenterPos(pos, size, pivot);
		var hSize	= size * 0.5f;
		
		return Rect.MinMaxRect(pos.x - hSize.x, pos.y - hSize.y, pos.x + hSize.x, pos.y + hSize.y);
	}
	
	/// <summary>
	/// Rotates by -theta, so with y up a positive theta turns clockwise. For example, (1,0) rotated
	/// by π/2 becomes (0,-1).
	/// </summary>
	public static Vector2 VectorRotation2D(Vector2 from, float theta)
	{
		var cosT = Mathf.Cos(-theta);
		var sinT = Mathf.Sin(-theta);

		Vector2 to;
		to.x	= cosT * from.x + -sinT * from.y;
		to.y	= sinT * from.x +  cosT * from.y;
		
		return to;
	}
	
	/// <summary>
	/// Uses cosT and sinT as given, with no negation, so passing the cosine and sine of theta turns
	/// the opposite way from the overload above.
	/// </summary>
	public static Vector2 VectorRotation2D(Vector2 from, float cosT, float sinT)
	{
		Vector2 to;
		to.x	= cosT * from.x + -sinT * from.y;
		to.y	= sinT * from.x +  cosT * from.y;
		
		return to;
	}
	
	/// <summary>
	/// Pushes the target inside the bounds on each enabled axis, moving its center so the
	/// overhanging edge rests on the bounds edge. Example: with bounds x 0..10, a target of width 2
	/// centered at 10.5 is moved to center 9. When the target is wider than the bounds, the
	/// low-edge check runs first and wins.
	/// </summary>
	public void SetWorldPosition(Vector2 worldPos)
	{
		var tr = CalcTargetRect(worldPos);
		var br = BoundsRect;
		var np = tr.center;

		if (UseX)
		{
			if (br.xMin > tr.xMin)
			{
				np.x = br.xMin + tr.width * 0.5f;
			} else if (br.xMax < tr.xMax)
			{
				np.x = br.xMax - tr.width * 0.5f;
			}
		}
		
		if (UseY)
		{
			if (br.yMin > tr.yMin)
			{
				np.y = br.yMin + tr.height * 0.5f;
			} else if (br.yMax < tr.yMax)
			{
				np.y = br.yMax - tr.height * 0.5f;
			}
		}
		
		worldPos = CenterPosToPivotPos(np, (Vector2)Target.lossyScale, TargetPivot);
		var cur = Target.position;
		Target.position = new Vector3(UseX ? worldPos.x : cur.x, UseY ? worldPos.y : cur.y, cur.z);
	}
	
	/// <summary>
	/// Converts a game-space position to world space through NGUIPosition before clamping.
	/// </summary>
	public void SetPosition(Vector2 pos)
	{
		SetWorldPosition(NGUIPosition.ConvertNGUILocalPosToWorldPos(NGUIPosition.GamePosToNGUILocalPos(pos)));
	}
	
	/// <summary>
	/// -10 means no touch owns the drag: OnDrag claims it for the first touch that drags, and
	/// OnPress releases it when that touch lifts.
	/// </summary>
	protected int DragId = -10;
	protected Vector2 CurrentTouchPos;
	
	public void OnPress(bool pressed)
	{
		if (!pressed && DragId == UICamera.currentTouchID)
		{
			DragId = -10;
		}
		
		// Only a change of pressed state acts; a press while disabled or inactive leaves IsPressed
		// false.
		if (pressed != IsPressed)
		{
			// ドラッグ開始
			if (pressed && enabled && NGUITools.GetActive(gameObject))
			{
				IsPressed = true;
				
				// A positive DragHoldDistance arms the hold and records where the touch began, in
				// NGUI local coordinates, for OnDrag to measure from.
				if (0f < DragHoldDistance)
				{
					IsDragHold = true;
					CurrentTouchPos = NGUIPosition.GamePosToNGUILocalPos(UICamera.currentTouch.pos);
				}
				
				IsDragStart = true;
				
				if (null != OnEventDragStart)
				{
					OnEventDragStart(this);
				}
			} 
			// ドラッグ終了
			else if (!pressed)
			{
				IsPressed = false;
				IsDragStart = false;
				
				if (null != OnEventDrop)
				{
					OnEventDrop(this);
				}
			}
		}
	}
	
	public void OnDrag(Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject))
		{
			return;
		}
		
		if (-10 == DragId)
		{
			DragId = UICamera.currentTouchID;
		}
		// BasedOnDelta lets NGUI judge the click by how far the touch moved, so a drag need not
		// also count as a click.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

		// ドラッグ開始を一度スルーする
		if (IsDragHold)
		{
			// The drag is ignored until the touch is DragHoldDistance from its start. After that,
			// the delta is only the excess along the same direction: a hold of 10 and a total move
			// of (0, 13) give a delta of (0, 3).
			var pos = NGUIPosition.GamePosToNGUILocalPos(UICamera.currentTouch.pos) - CurrentTouchPos;
			var dis = pos.magnitude;
			if (dis < DragHoldDistance)
			{
				return;
			}
			
			IsDragHold = false;
			var diffVec = pos.normalized * DragHoldDistance;
			delta = pos - diffVec;
		}

		var result = (Vector2)Target.position;
		result += NGUIPosition.ConvertNGUILocalPosToWorldPos(delta);
		
		// 移動位置をバウンディングボックスによって補正
		SetWorldPosition(result);
		
		if (null != OnEventDragging)
		{
			OnEventDragging(this);
		}
	}
	
	public delegate void OnEventCallback(UIDragAndDrop dad);
}
