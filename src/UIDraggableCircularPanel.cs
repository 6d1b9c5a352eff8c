/*
 * Scrolls a horizontal list of pooled child objects under BasePositionTransfrom across ItemCount
 * data entries, reusing the same children as the window moves. Every position change goes through
 * SetScroll. SetScroll bounds the position for the chosen LIST_ALGORITHM, reassigns data indexes
 * to children and lays them out on x. It then raises the update, release, next-index and scroll
 * callbacks. Touch input and the scroll bar call SetScroll directly and leave a DragMomentum that
 * LateUpdate plays out each frame, along with the LimitSpring bounce and the scroll bar fade.
 * SetItemCount may run before the engine's Awake; it sets up early, and BeforeSetData holds
 * scrolling back until the second Awake call refreshes.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIPanel))]
[AddComponentMenu("NGUI/Interaction/Drag Circular Panel")]
public class UIDraggableCircularPanel : IgnoreTimeScale
{
	/// <summary>
	/// One pooled child. index is the data index it shows now, and offsetIndex is that index
	/// shifted by ItemOffsetCount, or equal to it in Circular. position is its x, and
	/// originalControlArrayIndex keeps its child order from BuildItems while the pool is reordered.
	/// </summary>
	public class Item
	{
		public GameObject go;
		public int index;
		public int offsetIndex;
		public float position;
		public int originalControlArrayIndex;
		public Item (GameObject go, int index, int offsetIdx)
		{
			this.go = go;
			this.index = this.originalControlArrayIndex = index;
			this.offsetIndex = offsetIdx;
			this.position = -1;
		}
	}

	// for Awake
	private bool Awaked;
	/// <summary>
	/// While true, SetScroll returns at once; the second Awake call clears it and runs Refresh.
	/// </summary>
	private bool BeforeSetData;	// データ投入前に Awake が走った場合。

	public Transform BasePositionTransfrom;

	// テストビルド
	public int testItemCount = -1;

	/// <summary>
	/// ViewSize and ItemSize are lengths along x in the same local units as the scroll position;
	/// ItemSize divides that position, so it must not be 0.
	/// </summary>
	public int ViewSize = 1;
	public int ItemSize = 1;
	public float ViewSizeHalf { get; protected set; }
	public float ItemSizeHalf { get; protected set; }

	// コントロールアレイの要素数。ControlCount ではない。
	public FixedArray<Item> Items { get; protected set; }
	/// <summary>
	/// Scroll offset along x, 0 at the first item; after AwakeListAlgorithm it is written only by
	/// SetScroll.
	/// </summary>
	public float CurrentScrollPosition { get; protected set; }
	public int CurrentFirstIndex { get; protected set; }	// 現在の先頭の行。
	public int CurrentViewItemCount { get; protected set; }
	/// <summary>
	/// One past the last visible data index, passed through CalcIndex like any other index; first 4
	/// with 3 visible slots gives 7.
	/// </summary>
	public int CurrentEndIndex
	{
		get
		{
			return CalcIndex (CurrentFirstIndex + CurrentViewItemCount);
		}
	}
	/// <summary>
	/// -1 means unset; CalcNextFirstIndex fills it from CurrentFirstIndex or, for Page drags, from
	/// the predicted resting page.
	/// </summary>
	public int NextFirstIndex { get; protected set; }	// 1フレームで動きすぎて指でドラッグしてる最中に指で追えなくなっちゃう問題対策。

	// リストアルゴリズム
	public enum LIST_ALGORITHM
	{
		Limit,			// 範囲制限
		LimitSpring,	// 範囲制限+戻る
		Circular,		// 循環
	}
	/// <summary>
	/// Decides how CalcScrollBounds treats positions past either end and how CalcIndex maps
	/// out-of-range indexes.
	/// </summary>
	public LIST_ALGORITHM ListAlgorithm;

	public bool Contains (int idx)
	{
		return -1 < idx && idx < ItemCount;
	}
	public bool ContainsCurrentView (int idx)
	{
		return CurrentFirstIndex <= idx && idx < CurrentEndIndex;
	}
	// 要素数の取得。-1なら範囲外。これを用いて C# のコントロールアレイを設計する。
	public int ToControlIndex (int idx)
	{
		int r = idx - this.CurrentFirstIndex;
		if (0 <= r && r < Items.Count) {
			return r;
		}
		return -1;
	}

	public float SpringSpeed = 15.0f;
	/// <summary>
	/// float.MaxValue means no bounce is pending; CalcScrollBounds sets it in LimitSpring and
	/// UpdateListAlgorithm eases toward it.
	/// </summary>
	public float SpringTargetPosition { get; protected set; }	// バウンドで跳ね返った場合の目標状態

	public float NormalizedPos
	{
		get
		{
			return CurrentScrollPosition / MaximumScrollBounds;
		}
		set
		{
			// Wraps input outside 0..1 before scaling: -0.25 becomes 0.75, 1.25 becomes 0.25, and
			// exactly 1.0 stays 1.0.
			float pos = 0.0f > value ? value % 1.0f + 1.0f : 1.0f < value ? value % 1.0f : value;
			SetScroll (pos * MaximumScrollBounds, false);
		}
	}

	/// <summary>
	/// An item's offsetIndex is its index minus this count; outside Circular, slots whose
	/// offsetIndex falls outside 0..ItemCount-1 are hidden.
	/// </summary>
	public int ItemOffsetCount;

	public int ItemCount { get; protected set; } // コントロールアレイの要素数ではない。
	/// <summary>
	/// Set in SetItemCount; 0 when everything fits, which also makes IsScrollEnabled false.
	/// </summary>
	public float MaximumScrollBounds { get; protected set; }

	public bool testBuild;

	/// <summary>
	/// Caches the half sizes that CalcCenterScrollPos and CalcNextPagePos read; later changes to
	/// ViewSize or ItemSize do not reach them until this runs again.
	/// </summary>
	public void ResetSize ()
	{
		this.ViewSizeHalf = this.ViewSize * 0.5f;
		this.ItemSizeHalf = this.ItemSize * 0.5f;
	}

	/// <summary>
	/// Makes one Item per current child of BasePositionTransfrom, in child order, renames each
	/// child to its index and lays them out. The pool size is fixed at this count until BuildItems
	/// runs again.
	/// </summary>
	public void BuildItems ()
	{
		int childCount = BasePositionTransfrom.childCount;
		this.Items = new FixedArray<Item> (childCount, childCount);
		for (int idx = 0; idx < childCount; idx++) {
			GameObject go = BasePositionTransfrom.GetChild (idx).gameObject;
			go.name = idx.ToString ();
			this.Items [idx] = new Item (go, idx, Value2Offset (idx));
		}
		UpdateItemPositions ();
		UpdateItemTransforms ();
	}

	public bool IsScrollEnabled { get { return 0.0f < this.MaximumScrollBounds; } }

	// for OnUpdateItem
	protected FixedArray<ChangeBuffer> ChangeBuffers;

	// for UpdateItem Event (using Drag)
	protected float OldScrollPosition;
	public delegate void OnEventUpdateNextIndexCallback (OnEventUpdateNextIndexParam e);
	public OnEventUpdateNextIndexCallback OnEventUpdateNextIndex;
	public delegate void OnEventUpdateDataCallback (OnEventUpdateDataParam e);
	public OnEventUpdateDataCallback OnEventUpdateData;
	/// <summary>
	/// Takes the same parameter type as OnEventUpdateData; it is raised for items left inactive
	/// after an index change and for active items in OnDestroy.
	/// </summary>
	public OnEventUpdateDataCallback OnEventReleaseData;
	public delegate void OnEventUpdateScrollCallback (OnEventUpdateScrollParam e);
	public OnEventUpdateScrollCallback OnEventUpdateScroll;

	public UIPanel Panel { get; protected set; }

	public class OnEventUpdateDataParam
	{
		public UIDraggableCircularPanel cp;
		public GameObject dpo;
		public int index;
		public int offsetIndex;
		public int controlIndex;
		public int controlOriginalArrayIndex;
		public OnEventUpdateDataParam (UIDraggableCircularPanel cp)
		{
			this.cp = cp;
		}
	}
	/// <summary>
	/// One parameter object reused for every data event; its fields are overwritten by the next
	/// call.
	/// </summary>
	protected OnEventUpdateDataParam OnEventUpdateDataParamCache;

	public class OnEventUpdateNextIndexParam
	{
		public UIDraggableCircularPanel cp;
		public int nextIndex;
		public OnEventUpdateNextIndexParam (UIDraggableCircularPanel cp)
		{
			this.cp = cp;
		}
	}
	protected OnEventUpdateNextIndexParam OnEventUpdateNextIndexParamCache;

	public class OnEventUpdateScrollParam
	{
		public UIDraggableCircularPanel cp;
		public float oldPosition;
		public OnEventUpdateScrollParam (UIDraggableCircularPanel cp)
		{
			this.cp = cp;
		}
	}
	protected OnEventUpdateScrollParam OnEventUpdateScrollParamCache;

	// using Drag
	public enum DRAG_ALGORITHM
	{
		Momentum,
		Page,
	}
	public DRAG_ALGORITHM DragAlgorithm;
	/// <summary>
	/// Compared against the world-space drag offset scaled by half the screen height, which makes
	/// it roughly pixels.
	/// </summary>
	public float DragHoldDistance = 1.0f; // pixel

	// 絶対座標でドラッグするもの
	public float DragFixedScale = 1.0f;

	// ドラッグしたときに生じる動き
	public float DragMomentumAmount = 35.0f;
	/// <summary>
	/// Multiplied into the weight of each further drag event within one press; with 0.67 the third
	/// event counts about 0.45 as much as the first.
	/// </summary>
	public float DragMomentumTimeScale = 0.67f;
	/// <summary>
	/// Per-second rate at which UpdateDragAlgorithm spends DragMomentum, before the
	/// DragMomentumUpdateSpeed cap.
	/// </summary>
	public float DragMomentumUpdateStrength = 9.0f;

	/// <summary>
	/// 0 turns accumulation off; otherwise the x moved over a whole press, times this, is added to
	/// the momentum on release through Acceleration.
	/// </summary>
	public float DragMomentumAccumulateScale;
	public float DragMomentumAccumulateAcceleration = 1;

	// ドラッグしても反映されない期間 : DragHoldDistance
	// ドラッグしたときに生じる動きの大きさ : DragMomentumAmount
	// インタラクティブ更新 - UIScrollBar 連携 : OnScrollBar, UpdateScrollbars
	// バウンドの戻りの設定 : SpringSpeed
	// ドラッグの抑制 : DragHoldDistance

	public delegate void OnEventDragCallback (UIDraggableCircularPanel cp);
	public OnEventDragCallback OnEventDragStart;
	public OnEventDragCallback OnEventDragging;
	public OnEventDragCallback OnEventDragEnd;
	public OnEventDragCallback OnEventDragSucceed; // ドラッグが成立しタッチを離した

	// より積極的にドラッグを使わせるため、指を離して止まるまでもスクロールしつづけるようにした。
	protected float DragMomentum;
	protected float DragMomentumTimeScaleCurrent;
	protected float DragMomentumAccum;
	/// <summary>
	/// DragMomentum at the start of the glide; the share still left of it sets the speed cap.
	/// </summary>
	protected float DragMomentumUpdateStart;
	protected float DragMomentumUpdateSpeed;
	public float DragMomentumUpdateSpeedMinimum = 0.55f;
	/// <summary>
	/// Once the remainder is this small, the glide snaps to its end; AwakeDragAlgorithm keeps it at
	/// least 0.0001.
	/// </summary>
	public float DragMomentumStopDistance = 0.5f;

	// アニメーションで到達できるページ数
	public float PageMoveLimit = 1.0f;

	protected Transform Trans;
	/// <summary>
	/// -10 marks that no touch owns the drag; Drag records the first touch ID and Press clears it
	/// only when that same touch lifts.
	/// </summary>
	protected int DragId = -10;
	/// <summary>
	/// Plane through the panel, facing back along its rotation, built on press so Drag can project
	/// later touch rays onto it.
	/// </summary>
	protected Plane DragPlane;
	protected Vector3 DragHitPos;

	// 移動に閾値を設ける(ドラッグ成立以降、閾値が残留してしまう問題あり)
	public bool IsDragHold { get; protected set; }

	// NGUI 2.5.1 以降の必達事項
	public bool IsPressed { get; protected set; }

	public bool IsMoving {
			get { return !(0 == this.DragMomentum); }
		}

	public bool IsLock { get; set; }

	// for ScrollBar
	public UIScrollBar ScrollBar;
	// スクロールバーをドラッグします
	public bool IsScrollBarPress { get; protected set; }
	/// <summary>
	/// Set only around UpdateScrollbars' own write to scrollValue, so OnScrollBar ignores that
	/// write.
	/// </summary>
	protected bool IgnoreScrollBarCallbacks;

	// for NGUI ScroolBar
	public enum ShowCondition
	{
		Always,         // 常時表示
		OnlyIfNeeded,   // 必要なら表示
		WhenDragging,   // ドラッグの最中
	}
	public ShowCondition ShowScrollBars = ShowCondition.OnlyIfNeeded;

	public delegate void OnScrollStartAndStopCallback (bool stop);
	/// <summary>
	/// Called with false when a scroll bar drag begins and with true when it ends.
	/// </summary>
	public OnScrollStartAndStopCallback OnScrollStartAndStop;

	#region リスト更新
	/// <summary>
	/// Sizes and CurrentViewItemCount come first because BuildItems lays items out with them.
	/// CurrentFirstIndex starts at -1 so the first index update always counts as a change.
	/// </summary>
	protected void AwakeListAlgorithm ()
	{
		// Counts a partly visible item too: ViewSize 250 and ItemSize 100 give ceil(2.5) = 3
		// slots.
		this.CurrentViewItemCount = (int)Mathf.Ceil ((float)this.ViewSize / (float)this.ItemSize);
		ResetSize ();
		this.CurrentScrollPosition = this.OldScrollPosition = 0.0f;
		this.CurrentFirstIndex = -1;
		BuildItems ();
		int childCount = BasePositionTransfrom.childCount;
		// Fills every slot with a ChangeBuffer and then sets the count to 0; UpdateItemIndexes
		// later resizes to the pool size and reads these entries.
		this.ChangeBuffers = new FixedArray<ChangeBuffer> (childCount, childCount);
		this.ChangeBuffers.Fill (0, childCount, idx => new ChangeBuffer ());
		this.ChangeBuffers.Resize (0);
		this.Panel = GetComponent<UIPanel> ();
		this.OnEventUpdateNextIndexParamCache = new OnEventUpdateNextIndexParam (this);
		this.OnEventUpdateDataParamCache = new OnEventUpdateDataParam (this);
		this.OnEventUpdateScrollParamCache = new OnEventUpdateScrollParam (this);
		this.Trans = GetComponent<Transform> ();
		this.SpringTargetPosition = float.MaxValue;
		// Any value other than -1 loads that many test items at position 0 right away.
		if (-1 != this.testItemCount) {
			SetItemCount (this.testItemCount, 0.0f, true);
		}
	}

	/// <summary>
	/// Plays out a pending LimitSpring bounce while nothing is pressed. Each frame covers delta
	/// times SpringSpeed of the gap, so 0.016 * 15 covers 0.24 of it. Once a step is at most 0.001,
	/// it lands on the target, truncated by FloatToInt, and clears it.
	/// </summary>
	protected void UpdateListAlgorithm (float delta)
	{
		if (float.MaxValue != this.SpringTargetPosition && !this.IsPressed) {
			float distance = this.SpringTargetPosition - this.CurrentScrollPosition;
			float rate = Mathf.Clamp (delta * this.SpringSpeed, 0.0f, 1.0f);
			float move = Mathf.Lerp (0.0f, distance, rate);
			float pos = this.CurrentScrollPosition + move;
			if (0.001f >= Mathf.Abs (move)) {
				pos = FloatToInt (this.SpringTargetPosition);
				this.SpringTargetPosition = float.MaxValue;
			}
			SetScroll (pos, false);
		}
	}

	// resetAnchor: true starts the list again from its first item, false keeps the current scroll.
	public void SetItemCount (int count, bool resetAnchor) { SetItemCount (count, resetAnchor ? 0.0f : this.CurrentScrollPosition, true); }

	/// <summary>
	/// Sets the data size, recomputes MaximumScrollBounds and moves to scrollPosition. If called
	/// before Awake, it sets up now and the scroll waits for the later Awake call.
	/// </summary>
	public void SetItemCount (int count, float scrollPosition = 0.0f, bool forceUpdate = true)
	{
		if (!this.Awaked) {
			this.BeforeSetData = true;
			Awake ();
		}
		this.ItemCount = count;
		// The range is the items beyond one view's worth: ItemSize 100, 3 view slots and 10 items
		// give 700.
		this.MaximumScrollBounds = this.ItemSize * (count - this.CurrentViewItemCount);
		if (0.0f > this.MaximumScrollBounds) {
			this.MaximumScrollBounds = 0.0f;
		} else {
			switch (this.ListAlgorithm) {
			case LIST_ALGORITHM.Limit:
			case LIST_ALGORITHM.LimitSpring:
				{
					// In the limited modes the slots can overhang the view, 300 against ViewSize
					// 250. The 50 overhang is added so the last item scrolls fully into view,
					// making the range 750.
					float viewItemsSize = this.CurrentViewItemCount * this.ItemSize;
					if (viewItemsSize > this.ViewSize) {
						this.MaximumScrollBounds += viewItemsSize - this.ViewSize;
					}
					break;
				}
			}
		}
		if (0 < this.ItemCount) {
			// Reset so that CalcNextFirstIndex starts again from the new first index.
			this.NextFirstIndex = -1;
			SetScroll (scrollPosition, forceUpdate);
		} else {
			// With no items every pooled object is hidden, and no scroll or data event runs.
			for (int ctrlIdx = 0, ctrlMax = Items.Count; ctrlIdx < ctrlMax; ctrlIdx++) {
				Items [ctrlIdx].go.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Reapplies the current position with force, which reissues an update or release for every
	/// pooled item and stops any glide.
	/// </summary>
	public void Refresh ()
	{
		SetScroll (this.CurrentScrollPosition, true);
	}

	/// <summary>
	/// The single path for changing position: bound it, reassign indexes, compute positions, move
	/// transforms, fire events, then sync the bar, each step reading what the one before wrote.
	/// force reruns the index and event steps when nothing moved and cancels drag momentum, so drag
	/// and glide code passes false.
	/// </summary>
	public void SetScroll (float pos, bool force)
	{
		if (this.BeforeSetData) {
			return;
		}
		if (0 == this.ItemCount) {
			return;
		}
		if (pos == this.CurrentScrollPosition && !force) {
			return;
		}
		pos = CalcScrollBounds (pos);
		this.CurrentScrollPosition = pos;
		UpdateItemIndexes (force);
		UpdateItemPositions ();
		UpdateItemTransforms ();
		UpdateItemFinally (force);
		UpdateScrollbars ();
		if (force) {
			StopDragAnimation ();
		}
	}

	/// <summary>
	/// Derives the first index from the position, so FloatToInt(250.7) / 100 gives 2. If that
	/// changed, or force is set, it rebuilds Items in view order, keeping items that already show
	/// an index in the new window and recycling the rest.
	/// </summary>
	protected virtual void UpdateItemIndexes (bool force)
	{
		int firstIndex = CalcIndex (FloatToInt (this.CurrentScrollPosition) / this.ItemSize);
		int diff = firstIndex - this.CurrentFirstIndex;
		this.CurrentFirstIndex = firstIndex;
		if (0 == diff && !force) {
			return;
		}
		int itemCount = this.Items.Count;
		this.ChangeBuffers.Resize (itemCount);

		// 新しい並びでも使えるアイテムを拾う
		for (int bufIdx = this.ChangeBuffers.Count - 1; bufIdx > -1; bufIdx--) {
			ChangeBuffer buffer = this.ChangeBuffers [bufIdx];
			buffer.target = null;
			int index = CalcIndex (firstIndex + bufIdx);
			for (int ctrlIdx = this.Items.Count - 1; ctrlIdx > -1; ctrlIdx--) {
				if (index == this.Items [ctrlIdx].index) {
					buffer.target = this.Items [ctrlIdx];
					buffer.oldIndex = buffer.target.index;
					this.Items.RemoveAt (ctrlIdx);
					break;
				}
			}
		}

		// 空いた場所に残りのアイテムを割り当てる
		int restIdx = this.Items.Count - 1;
		for (int bufIdx = this.ChangeBuffers.Count - 1; bufIdx > -1; bufIdx--) {
			ChangeBuffer buffer = this.ChangeBuffers [bufIdx];
			if (null == buffer.target) {
				buffer.target = this.Items [restIdx--];
				buffer.oldIndex = buffer.target.index;
				buffer.target.index = CalcIndex (firstIndex + bufIdx);
				buffer.target.go.name = buffer.target.index.ToString ();
			}
		}

		// Rebuild Items in slot order so the control index equals the slot, then set visibility;
		// outside Circular, index 11 with 10 items is hidden.
		this.Items.Clear ();
		for (int bufIdx = 0; bufIdx < itemCount; bufIdx++) {
			Item item = this.ChangeBuffers [bufIdx].target;
			GameObject go = item.go;
			this.Items.Add (item);
			if (LIST_ALGORITHM.Circular != this.ListAlgorithm) {
				item.offsetIndex = Value2Offset (item.index);
				bool inRange = 0 <= item.offsetIndex && item.offsetIndex < this.ItemCount;
				if (go.activeSelf != inRange) {
					go.SetActive (inRange);
				}
			} else {
				// Circular wraps every index into range, so every item stays shown.
				item.offsetIndex = item.index;
				if (!go.activeSelf) {
					go.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// Places items one ItemSize apart, shifted by the part of the position inside the current
	/// item: position 250 and ItemSize 100 put the slots at -50, 50 and 150.
	/// </summary>
	protected virtual void UpdateItemPositions ()
	{
		float offset = FloatToInt (this.CurrentScrollPosition) % this.ItemSize;
		for (int ctrlIdx = 0, ctrlMax = Items.Count; ctrlIdx < ctrlMax; ctrlIdx++) {
			Items [ctrlIdx].position = this.ItemSize * ctrlIdx - offset;
		}
	}

	/// <summary>
	/// Writes only x, truncated by FloatToInt, and leaves y and z as they were placed.
	/// </summary>
	protected virtual void UpdateItemTransforms ()
	{
		for (int ctrlIdx = 0, ctrlMax = Items.Count; ctrlIdx < ctrlMax; ctrlIdx++) {
			Item item = Items [ctrlIdx];
			Vector3 localPos = item.go.transform.localPosition;
			localPos.x = FloatToInt (item.position);
			item.go.transform.localPosition = localPos;
		}
	}

	/// <summary>
	/// Raises the next-index event if that index changed. Then each slot gets an update if active
	/// or a release if hidden, when its index changed or with force, and last the scroll event
	/// carries the previous position. ChangeBuffers is empty after an early return from
	/// UpdateItemIndexes, so a move within one item raises no data events.
	/// </summary>
	protected virtual void UpdateItemFinally (bool force)
	{
		int oldNextIndex = this.NextFirstIndex;
		CalcNextFirstIndex ();
		if (null != this.OnEventUpdateNextIndex && oldNextIndex != this.NextFirstIndex) {
			this.OnEventUpdateNextIndexParamCache.nextIndex = this.NextFirstIndex;
			this.OnEventUpdateNextIndex (this.OnEventUpdateNextIndexParamCache);
		}
		for (int bufIdx = 0, bufMax = this.ChangeBuffers.Count; bufIdx < bufMax; bufIdx++) {
			if (this.ChangeBuffers [bufIdx].isReallyChanged (force)) {
				FireSendEventUpdateData (bufIdx, true);
			} else if (this.ChangeBuffers [bufIdx].isInvalidNow (force)) {
				FireSendEventUpdateData (bufIdx, false);
			}
		}
		if (null != this.OnEventUpdateScroll && this.OldScrollPosition != this.CurrentScrollPosition) {
			this.OnEventUpdateScrollParamCache.oldPosition = this.OldScrollPosition;
			this.OnEventUpdateScroll (this.OnEventUpdateScrollParamCache);
			this.OldScrollPosition = this.CurrentScrollPosition;
		}
		this.ChangeBuffers.Resize (0);
	}
	#endregion

	/// <summary>
	/// Sends a release for every item that is still active, then drops the pool reference.
	/// </summary>
	private void OnDestroy ()
	{
		if (null != Items) {
			for (int ctrlIdx = 0, ctrlMax = Items.Count; ctrlIdx < ctrlMax; ctrlIdx++) {
				Item item = Items [ctrlIdx];
				if (item.go.activeSelf) {
					FireSendEventUpdateData (ctrlIdx, false);
				}
			}
		}
		Items = null;
	}

	/// <summary>
	/// Clamps to 0..MaximumScrollBounds in every mode. With animation, the distance becomes
	/// DragMomentum and LateUpdate glides there instead of jumping.
	/// </summary>
	public void SetFirstIndex (int idx, bool animation)
	{
		float s = CalcScrollBoundsDefault (idx * ItemSize);
		if (animation) {
			this.DragMomentum = s - this.CurrentScrollPosition;
			this.PlayDragAnimation ();
		} else {
			SetScroll (s, true);
		}
	}

	/// <summary>
	/// Centres cenIdx. With animation it first force-refreshes at the current position, which also
	/// clears any running glide, before setting the new momentum.
	/// </summary>
	public void SetCenterIndex (int cenIdx, bool animation)
	{
		float s = CalcScrollBoundsDefault (CalcCenterScrollPos (cenIdx));
		if (animation) {
			SetScroll (this.CurrentScrollPosition, true);
			this.DragMomentum = s - this.CurrentScrollPosition;
			this.PlayDragAnimation ();
		} else {
			SetScroll (s, true);
		}
	}

	#region シーク関係
	/// <summary>
	/// With 3 view slots, centre index 7 gives first index 6.
	/// </summary>
	public int CalcCenterToIdx (int cenIdx)
	{
		return cenIdx - CurrentViewItemCount / 2;
	}
	/// <summary>
	/// Position whose view centre meets the centre of item cenIdx: 5 * 100 - 125 + 50 = 425 for
	/// ViewSize 250 and ItemSize 100.
	/// </summary>
	public float CalcCenterScrollPos (int cenIdx)
	{
		return cenIdx * ItemSize - ViewSizeHalf + ItemSizeHalf;
	}

	public float CalcScrollBoundsDefault (float pos)
	{
		float minBounds = 0;
		float maxBounds = MaximumScrollBounds;
		if (pos < minBounds) {
			pos = minBounds;
		} else if (pos > maxBounds) {
			pos = maxBounds;
		}
		return pos;
	}

	/// <summary>
	/// Limit clamps the position. LimitSpring leaves it as is but records which end to spring back
	/// to. Circular wraps it over the full cycle.
	/// </summary>
	public float CalcScrollBounds (float pos)
	{
		switch (this.ListAlgorithm) {
		case LIST_ALGORITHM.Limit:
			{
				pos = this.CalcScrollBoundsDefault (pos);
				break;
			}
		case LIST_ALGORITHM.LimitSpring:
			{
				float minBounds = 0;
				float maxBounds = this.MaximumScrollBounds;
				if (pos < minBounds) {
					this.SpringTargetPosition = minBounds;
				} else if (pos > maxBounds) {
					this.SpringTargetPosition = maxBounds;
				} else {
					this.SpringTargetPosition = float.MaxValue;
				}
				break;
			}
		case LIST_ALGORITHM.Circular:
			{
				float minBounds = 0;
				// The cycle covers every item: 700 + 3 * 100 = 1000 for 10 items of 100, so -30
				// becomes 970 and 1050 becomes 50.
				float maxBounds = this.MaximumScrollBounds + (this.CurrentViewItemCount * this.ItemSize);
				if (pos < minBounds) {
					pos = maxBounds + pos % maxBounds;
				} else if (pos > maxBounds) {
					pos = pos % maxBounds;
				}
				break;
			}
		}
		return pos;
	}

	/// <summary>
	/// Limit clamps to 0..ItemCount+ItemOffsetCount. LimitSpring passes the index through and lets
	/// UpdateItemIndexes hide slots out of range. Circular wraps, so -3 with 10 items gives 7 and
	/// 12 gives 2.
	/// </summary>
	public int CalcIndex (int idx)
	{
		if (0 == this.ItemCount) { return 0; } // アイテム登録前は非表示

		switch (this.ListAlgorithm) {
		case LIST_ALGORITHM.Limit:
			{
				if (idx < 0) {
					return 0;
				} else if (idx >= this.ItemCount + this.ItemOffsetCount) {
					return this.ItemCount + this.ItemOffsetCount;
				}
				return idx;
			}
		case LIST_ALGORITHM.LimitSpring:
			{
				return idx;
			}
		case LIST_ALGORITHM.Circular:
			{
				if (0 > idx) {
					return this.ItemCount + (idx % this.ItemCount);
				} else if (this.ItemCount <= idx) {
					return idx % this.ItemCount;
				}
				return idx;
			}
		}
		return idx;
	}

	/// <summary>
	/// Value2Offset and Offset2Value are inverse shifts by ItemOffsetCount.
	/// </summary>
	public int Value2Offset (int idx)
	{
		return idx - this.ItemOffsetCount;
	}
	public int Offset2Value (int offsetIdx)
	{
		return offsetIdx + this.ItemOffsetCount;
	}
	#endregion

	#region Next設定ロジック...
	/// <summary>
	/// Page mode while released rounds the position plus the remaining momentum to the nearest
	/// item: (150 + 80 + 50) / 100 gives 2. Otherwise it only fills an unset value from
	/// CurrentFirstIndex and keeps it until SetItemCount resets it.
	/// </summary>
	protected void CalcNextFirstIndex ()
	{
		switch (this.DragAlgorithm) {
		case DRAG_ALGORITHM.Page:
			{
				if (this.IsPressed) {
					if (-1 == this.NextFirstIndex) {
						this.NextFirstIndex = this.CurrentFirstIndex;
					}
				} else {
					this.NextFirstIndex = this.CalcIndex (
					    UIDraggableCircularPanel.FloatToInt (
					        (this.CurrentScrollPosition + this.DragMomentum + ItemSize * 0.5f)
					         / this.ItemSize));
				}
				break;
			}
		default:
			{
				if (-1 == this.NextFirstIndex) {
					this.NextFirstIndex = this.CurrentFirstIndex;
				}
				break;
			}
		}
	}
	#endregion

	#region for Data Update.
	/// <summary>
	/// Returns false and sends nothing when the index is outside the current view or has no pooled
	/// item.
	/// </summary>
	public bool SendEventUpdateData (int idx, bool isValid)
	{
		if (this.ContainsCurrentView (idx)) {
			int ctrlIdx = this.ToControlIndex (idx);
			if (-1 != ctrlIdx) {
				this.FireSendEventUpdateData (ctrlIdx, isValid);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Copies the item at ctrlIdx into the shared parameter object and calls the update or release
	/// handler; does nothing when that handler is unset.
	/// </summary>
	protected void FireSendEventUpdateData (int ctrlIdx, bool isValid)
	{
		OnEventUpdateDataCallback updateEvent = isValid ? this.OnEventUpdateData : this.OnEventReleaseData;
		if (null == updateEvent) {
			return;
		}
		Item item = this.Items [ctrlIdx];
		this.OnEventUpdateDataParamCache.dpo = item.go;
		this.OnEventUpdateDataParamCache.index = item.index;
		this.OnEventUpdateDataParamCache.offsetIndex = item.offsetIndex;
		this.OnEventUpdateDataParamCache.controlIndex = ctrlIdx;
		this.OnEventUpdateDataParamCache.controlOriginalArrayIndex = item.originalControlArrayIndex;
		updateEvent (this.OnEventUpdateDataParamCache);
	}

	/// <summary>
	/// Item 管理クラス
	/// </summary>
	protected class ChangeBuffer
	{
		/// <summary>
		/// Index the item showed before this update, compared with target.index to detect a change.
		/// </summary>
		public int oldIndex;
		public Item target;
		/// <summary>
		/// True for an active item whose index changed, or for any active item under force; such an
		/// item needs fresh data.
		/// </summary>
		public bool isReallyChanged (bool force)
		{
			return (this.target.go.activeSelf)
				&& (force || (this.oldIndex != this.target.index));
		}
		/// <summary>
		/// True for a hidden item whose index changed, or for any hidden item under force; such an
		/// item needs releasing.
		/// </summary>
		public bool isInvalidNow (bool force)
		{
			return (!this.target.go.activeSelf)
				&& (force || (this.oldIndex != this.target.index));
		}
	}
	#endregion

	/// <summary>
	/// Rounds to thousandths, then the integer division truncates toward zero: 2.3456 gives 2, -1.7
	/// gives -1 and 0.9996 gives 1.
	/// </summary>
	public static int FloatToInt (float val)
	{
		return (int)(val * 1000 + (0f < val ? 0.5f : -0.5f)) / 1000;
	}

	// ドラッグ操作で移動した最後の滑り効果を少し足してドラッグアンドリリース的な項目移動を加算するための変数たち。
	protected void AwakeDragAlgorithm ()
	{
		// Keeps the stop distance at least 0.0001, so a glide ends while the remaining momentum is
		// still small but nonzero.
		if (0.0001f > this.DragMomentumStopDistance) {
			this.DragMomentumStopDistance = 0.0001f;
		}
	}

	#region ドラッグ
	/// <summary>
	/// Each frame moves by a share of the remaining momentum, capped by DragMomentumUpdateSpeed.
	/// The cap falls linearly from 1 toward DragMomentumUpdateSpeedMinimum as the remainder shrinks
	/// against DragMomentumUpdateStart; with half left it is 0.775.
	/// </summary>
	protected void UpdateDragAlgorithm (float delta)
	{
		if (0.0f != this.DragMomentum && !this.IsPressed) {
			float rate = Mathf.Clamp (delta * this.DragMomentumUpdateStrength, 0.0f, this.DragMomentumUpdateSpeed);
			float move = Mathf.Lerp (0.0f, this.DragMomentum, rate);
			this.DragMomentum -= move;
			this.DragMomentumUpdateSpeed = 0.0f != this.DragMomentumUpdateStart
				? Mathf.Lerp (this.DragMomentumUpdateSpeedMinimum, 1.0f, this.DragMomentum / this.DragMomentumUpdateStart)
				: 1.0f;
			float pos = this.CurrentScrollPosition + move;
			// Within the stop distance the remainder is added in full and truncated by FloatToInt,
			// so the glide ends on a whole unit.
			bool stop = Mathf.Abs (this.DragMomentum) <= this.DragMomentumStopDistance;
			if (stop) {
				pos += this.DragMomentum;
				pos = FloatToInt (pos);
			}
			SetScroll (pos, false);
			if (stop) {
				StopDragAnimation ();
			}
		}
	}

	/// <summary>
	/// NGUI entry point, forwarded only while this component is enabled and its object is active.
	/// </summary>
	private void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive (gameObject)) {
			Press (pressed);
		}
	}

	private void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive (gameObject)) {
			Drag (delta);
		}
	}

	/// <summary>
	/// On press it arms the hold threshold and resets momentum, in Page mode to the distance to its
	/// target page. It also restarts drag weighting and the accumulator and records the hit point
	/// and plane. On release it adds the accumulated drag, starts the glide and reports the end,
	/// plus success once the hold threshold was passed.
	/// </summary>
	public void Press (bool pressed)
	{
		if (this.IsLock) {
			return;
		}
		// Only the touch that started the drag clears DragId.
		if (!pressed && UICamera.currentTouchID == this.DragId) {
			this.DragId = -10;
		}
		if (this.IsPressed != pressed) {
			this.IsPressed = pressed;
			if (enabled && NGUITools.GetActive (gameObject)) {
				if (pressed) {
					if (0.0f < this.DragHoldDistance) {
						this.IsDragHold = true;
					}
					if (DRAG_ALGORITHM.Page == this.DragAlgorithm) {
						this.DragMomentum = CalcNextPagePos (this.DragMomentum / this.ItemSize) - this.CurrentScrollPosition;
					} else {
						this.DragMomentum = 0.0f;
					}
					this.DragMomentumTimeScaleCurrent = 1.0f;
					if (0.0f != this.DragMomentumAccumulateScale) {
						this.DragMomentumAccum = 0.0f;
					}
					this.DragHitPos = UICamera.lastHit.point;
					this.DragPlane = new Plane (gameObject.transform.rotation * Vector3.back, gameObject.transform.position);
					if (null != this.OnEventDragStart) {
						this.OnEventDragStart (this);
					}
				} else {
					UpdateDragAccumulate ();
					this.DragMomentumUpdateSpeed = 1.0f;
					this.DragMomentumUpdateStart = this.DragMomentum;
					if (null != this.OnEventDragEnd) {
						this.OnEventDragEnd (this);
					}
					if (!this.IsDragHold && null != this.OnEventDragSucceed) {
						this.OnEventDragSucceed (this);
					}
				}
			}
		}
	}

	/// <summary>
	/// Projects the touch onto DragPlane and scrolls by the x movement since the last event, in
	/// BasePositionTransfrom's local units. The sign is inverted so the items follow the finger.
	/// </summary>
	public void Drag (Vector2 delta)
	{
		if (this.IsLock) {
			return;
		}
		if (enabled && NGUITools.GetActive (gameObject)) {
			if (-10 == this.DragId) {
				this.DragId = UICamera.currentTouchID;
			}
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
			Ray ray = UICamera.currentCamera.ScreenPointToRay (UICamera.currentTouch.pos);
			float distance = 0.0f;
			if (this.DragPlane.Raycast (ray, out distance)) {
				Vector3 hitPos = ray.GetPoint (distance);
				Vector3 offset = -(hitPos - this.DragHitPos);
				// Until the scaled move reaches DragHoldDistance, DragHitPos does not advance, so
				// the distance is measured from the press point. The first accepted move subtracts
				// the hold distance from x.
				if (this.IsDragHold) {
					float scale = Screen.height / 2;
					Vector3 scaled = offset;
					scaled.Scale (new Vector3 (scale, scale, 1.0f));
					if (scaled.magnitude < this.DragHoldDistance) {
						return;
					}
					this.IsDragHold = false;
					offset.x = Mathf.Max (scaled.x - this.DragHoldDistance, 0.0f) / scale;
				}
				this.DragHitPos = hitPos;
				if (0.0f == offset.x && 0.0f == offset.y) {
					return;
				}
				// Casting to Vector4 sets w to 0, so the matrix's translation does not apply.
				offset = BasePositionTransfrom.worldToLocalMatrix * (Vector4)offset;

				float move = offset.x;
				// The existing momentum plus move times DragMomentumAmount is scaled by a weight
				// that shrinks by DragMomentumTimeScale each event.
				this.DragMomentum = Mathf.Lerp (0.0f, this.DragMomentum + move * this.DragMomentumAmount, this.DragMomentumTimeScaleCurrent);
				this.DragMomentumTimeScaleCurrent *= this.DragMomentumTimeScale;
				if (0.0f != this.DragMomentumAccumulateScale) {
					this.DragMomentumAccum += move;
				}
				// The list moves at once by move times DragFixedScale; the momentum is spent only
				// after release.
				SetScroll (this.CurrentScrollPosition + move * this.DragFixedScale, false);
				if (null != this.OnEventDragging) {
					this.OnEventDragging (this);
				}
			}
		}
	}

	protected float CalcDragMomentumAccum (float accum, float accel)
	{
		if (0.0f == accum) {
			return 0.0f;
		}
		return Acceleration (accum, accel);
	}

	/// <summary>
	/// Raises magnitudes of 1 or more to power and keeps the sign: 3 with power 2 gives 9 and -3
	/// gives -9. Values under 1 in size, or power 1, pass through unchanged.
	/// </summary>
	protected float Acceleration (float value, float power)
	{
		if (1.0f == power) {
			return value;
		}
		float abs = Mathf.Abs (value);
		if (1.0f > abs) {
			return value;
		}
		float accelerated = Mathf.Pow (abs, power);
		return 0.0f > value ? -accelerated : accelerated;
	}

	/// <summary>
	/// Limits the move to PageMoveLimit - 0.4 items, then rounds to the nearest item boundary. At
	/// position 200 with limit 1 and ItemSize 100, 0.8 is cut to 0.6, giving 260 and then 300; 0.3
	/// gives 230 and stays at 200.
	/// </summary>
	protected float CalcNextPagePos (float moveCount)
	{
		if (1.0f > this.PageMoveLimit) {
			this.PageMoveLimit = 1.0f;
		}
		float move = Mathf.Min (Mathf.Abs (moveCount), this.PageMoveLimit - 0.4f);
		move = 0.0f > moveCount ? -move : move;
		float pos = this.CurrentScrollPosition + move * this.ItemSize;
		float pagePos = FloatToInt ((pos + this.ItemSizeHalf) / this.ItemSize) * this.ItemSize;
		return CalcScrollBounds (pagePos);
	}

	/// <summary>
	/// Adds the scaled drag of the whole press to the momentum; in Page mode it then converts the
	/// momentum into the distance to the page it points at.
	/// </summary>
	public void UpdateDragAccumulate ()
	{
		this.DragMomentum += CalcDragMomentumAccum (this.DragMomentumAccum * this.DragMomentumAccumulateScale, this.DragMomentumAccumulateAcceleration);
		if (DRAG_ALGORITHM.Page == this.DragAlgorithm) {
			this.DragMomentum = CalcNextPagePos (this.DragMomentum / this.ItemSize) - this.CurrentScrollPosition;
		}
	}

	/// <summary>
	/// Starts a glide of the current DragMomentum at full speed cap and records the start value
	/// that scales the cap later.
	/// </summary>
	protected void PlayDragAnimation ()
	{
		this.DragMomentumUpdateStart = this.DragMomentum;
		this.DragMomentumUpdateSpeed = 1.0f;
	}

	/// <summary>
	/// Ends any glide; IsMoving becomes false.
	/// </summary>
	protected void StopDragAnimation ()
	{
		this.DragMomentum = this.DragMomentumUpdateSpeed = this.DragMomentumUpdateStart = 0.0f;
	}
	#endregion

	public void Awake ()
	{
		// 共有メソッドの利用によって二回呼ばれるのを防止するための一行。
		if (this.Awaked) {
			if (this.BeforeSetData) {
				this.BeforeSetData = false;
				this.Refresh ();
			}
			return;
		}
		this.Awaked = true;

		// AwakeListAlgorithm may load test items, setting the MaximumScrollBounds that
		// AwakeScrollBarAlgorithm reads for the first alpha.
		AwakeListAlgorithm ();
		AwakeDragAlgorithm ();
		AwakeScrollBarAlgorithm ();
	}

	protected void AwakeScrollBarAlgorithm ()
	{
		// NGUI-ScrollBar 連携
		if (null != this.ScrollBar) {
			// The bar starts fully shown when set to Always or when there is anything to scroll.
			this.ScrollBar.onChange += OnScrollBar;
			this.ScrollBar.onEnd += OnScrollBarPressEnd;
			this.ScrollBar.alpha =
				(ShowCondition.Always == this.ShowScrollBars)
					|| (this.IsScrollEnabled)
					? 1.0f
					: 0.0f;
		}
	}

	#region スクロールバー
	/// <summary>
	/// Fades in at 6 alpha per second and out at 3, about 0.17 s to appear and 0.33 s to vanish.
	/// WhenDragging shows the bar only while a touch owns the drag, and Always is left untouched.
	/// </summary>
	protected void UpdateScrollBarAlgorithm (float delta)
	{
		if (null != this.ScrollBar && ShowCondition.Always != this.ShowScrollBars) {
			bool show = this.IsScrollEnabled
				&& (ShowCondition.WhenDragging != this.ShowScrollBars || -10 != this.DragId);
			float alpha = this.ScrollBar.alpha;
			alpha += show ? delta * 6.0f : -delta * 3.0f;
			alpha = Mathf.Clamp01 (alpha);
			if (this.ScrollBar.alpha != alpha) {
				this.ScrollBar.alpha = alpha;
			}
		}
	}

	/// <summary>
	/// The first change of a bar drag cancels any glide and reports the start; every change then
	/// sets the position through NormalizedPos.
	/// </summary>
	protected void OnScrollBar (UIScrollBar sb)
	{
		if (this.IgnoreScrollBarCallbacks) {
			return;
		}
		if (!this.IsScrollBarPress) {
			this.IsScrollBarPress = true;
			StopDragAnimation ();
			if (null != this.OnScrollStartAndStop) {
				this.OnScrollStartAndStop (false);
			}
		}
		this.NormalizedPos = null != this.ScrollBar ? this.ScrollBar.scrollValue : 0.0f;
	}

	protected void OnScrollBarPressEnd (UIScrollBar sb)
	{
		this.IsScrollBarPress = false;
		if (null != this.OnScrollStartAndStop) {
			this.OnScrollStartAndStop (true);
		}
		// DragMomentum was cleared when the bar drag began, so Page mode here aims at the nearest
		// page.
		if (DRAG_ALGORITHM.Page == this.DragAlgorithm) {
			this.DragMomentum = CalcNextPagePos (this.DragMomentum / this.ItemSize) - this.CurrentScrollPosition;
		}
		PlayDragAnimation ();
	}

	/// <summary>
	/// Sends the position to the bar, or 0 when nothing can scroll.
	/// </summary>
	public void UpdateScrollbars ()
	{
		if (null == this.Panel) {
			return;
		}
		if (null != this.ScrollBar) {
			this.IgnoreScrollBarCallbacks = true;
			this.ScrollBar.scrollValue = this.IsScrollEnabled ? this.NormalizedPos : 0.0f;
			this.IgnoreScrollBarCallbacks = false;
		}
	}
	#endregion

	private void Start ()
	{
	}

	// Awake ... NGUIの座標の読み込み
	// Update ... シーン進行により座標が変更が行われる
	// LateUpdate ... NGUIの座標が確定している。これを参考に座標操作を行えばシーンにぶつからないスクロールになる。

	private void LateUpdate ()
	{
		// ExecuteInEditMode lets this run in the editor, but animation only runs in play mode.
		if (!UnityEngine.Application.isPlaying) {
			return;
		}

		// One delta feeds the spring, the glide and the fade for this frame.
		float delta = UpdateRealTimeDelta ();

		UpdateListAlgorithm (delta);

		UpdateDragAlgorithm (delta);

		UpdateScrollBarAlgorithm (delta);
	}
}
