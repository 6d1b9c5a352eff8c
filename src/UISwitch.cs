using UnityEngine;

/// <summary>
/// NGUI에서 ON/OFF를 쉽게 구현할 수 있도록한 부가 위젯이다.
/// 유니티 에디터에서 값의 수정을 실시간 반영하도록 하려면 Execute In Edit Mode를 설정하면 된다.
/// </summary>
[ExecuteInEditMode()]
[AddComponentMenu("NGUI/Interaction/Switch")]
public class UISwitch : MonoBehaviour
{
	#region Developers_Functions

	/// <summary>
	/// Speed를 0.2초로 설정해 슬라이드되는 속도를 설정하며, 
	/// EnableColor(Color:FFFFFFFF), PressedColor(Color:CCCCCCFF), DisableColor(Color:646464FF)를 설정해 상태에 따른 색상 혼합율을 조절한다.
	/// CheckDistance In 0.1 ~ 0.9으로 설정해 놔서 이동시 서로 다른 방을 가르키고 있어도 상태를 바꿀 수 있도록 설정한다. Ex> (0 or 1)/
	/// </summary>
	public UISwitch()
	{
		Speed = 0.2f;
		EnableColor = Color.white;
		// Pressed color is 204/255 grey at full alpha.
		PressedColor = new Color(204 / 255.0f, 204 / 255.0f, 204 / 255.0f, 255 / 255.0f);
		// Disable color divides by 256, giving about 0.39 per channel at full alpha.
		DisableColor = new Color(100 / 256.0f, 100 / 256.0f, 100 / 256.0f, 255 / 255.0f);
		CheckDistance = 0.5f;
		// -1 means no slide is pending; LateUpdate moves the handle only while TargetPos holds 0
		// or 1.
		TargetPos = -1.0f;
		ChkWidgets = null;
		ButtonWidgets = null;
	}

	#endregion // Developers_Functions

	#region Public_Variables

	/// <summary>
	/// UICheckbox를 연결해 상태 변경을 쉽게 관리한다.
	/// </summary>
	public UICheckbox Chk;

	/// <summary>
	/// Drag가 가능한 컴포넌트를 연결시켜 상태 변경을 쉽게 관리한다.
	/// </summary>
	public UIDragAndDrop Button;

	/// <summary>
	/// 형태를 역전한다. 가질 수 있는 값은 {True, False}이다.
	/// </summary>
	public bool Inverse;

	/// <summary>
	/// Default:0.2 / 슬라이드 속도를 설정한다.
	/// </summary>
	public float Speed;

	/// <summary>
	/// Default:0.5 / 상태를 바꾸기 위한 설정범위를 조절한다.
	/// </summary>
	public float CheckDistance;

	/// <summary>
	/// Default:FFFFFFFF / ON되었을 때 색상을 설정한다.
	/// </summary>
	public Color EnableColor;

	/// <summary>
	/// Default:CCCCCCFF / UP되었을 때 색상을 설정한다.
	/// </summary>
	public Color PressedColor;

	/// <summary>
	/// Default:646464FF / DOWN되었을 때 색상을 설정한다.
	/// </summary>
	public Color DisableColor;

	/// <summary>
	/// ghost widget를 저장할 리스트이다. 
	/// 상황에 따라 NGUI는 한 widget을 여러개의 widget 개체로 출력하기 때문에 이를 저장하기위한 리스트이다.
	/// </summary>
	public UIWidget[] ChkWidgets { get; protected set; }

	/// <summary>
	/// face sprite widget를 저장할 리스트이다.
	/// 상황에 따라 NGUI는 한 widget을 여러개의 widget 개체로 출력하기 때문에 이를 저장하기위한 리스트이다.
	/// </summary>
	public UIWidget[] ButtonWidgets { get; protected set; }

	/// <summary>
	/// Default:DownColor / 컴포넌트의 활성화를 프로퍼티로 설정해 Disable될 경우 회색으로 표시한다.
	/// </summary>
	public bool IsEnabled
	{
		set
		{
			// Chk is read without a null check, so it must be assigned before this setter runs.
			base.enabled = Chk.enabled = value;

			// The handle is optional; without it the switch works as a plain checkbox.
			if((bool)Button) Button.IsEnabled = value;

			UpdateColor(value ? EnableColor : DisableColor, true);
		}
		get { return base.enabled; }
	}
	#endregion // Public_Variables

	#region Private_Variables

	/// <summary>
	/// Button 컴포넌트가 Drag인지 Down인지 구분한다.
	/// </summary>
	protected bool IsOnDragging;

	/// <summary>
	/// CheckEvent Distance 이내에 들어 올 경우 삭제된다.
	/// </summary>
	protected float TargetPos;

	#endregion // Private_Variables

	#region Unity_Functions

	/// <summary>
	/// Button 컴포넌트 설정 함수는 Drag 이벤트를 설정하고 ghost widget과 face sprite widget 리스트를 저장하는 역할을 한다.
	/// 초기화 함수는 CheckDistance 범위를 설정해준다.
	/// </summary>
	void Awake()
	{
		// In edit mode no events are hooked, so nothing here runs outside play.
		if(!Application.isPlaying) return;

		// 초기화
		CheckDistance = Mathf.Clamp(CheckDistance, 0.1f, 0.9f);
		Chk.onStateChange += OnCheck;
		// Zero delay makes the checkbox change state at once, so OnCheck can start the slide
		// straight away.
		Chk.time = 0f; // 딜레이 삭제

		// Includes inactive children, so widgets hidden now still get colored later.
		ChkWidgets = Chk.GetComponentsInChildren<UIWidget>(true); // 자신의 모든 컴포넌트를 가져온다.

		if((bool)Button)
		{
			Button.OnEventDragStart = OnDragStart;
			Button.OnEventDragging = OnDragging;
			Button.OnEventDrop = OnDragDrop;

			ButtonWidgets = Button.GetComponentsInChildren<UIWidget>(true);
		}
	}

	/// <summary>
	/// DragStart시 Dragging 변수를 False하며, 손가락으로 Touch하는 이벤트로 간주해서 PressedColor를 설정해 준다.
	/// </summary>
	protected void OnDragStart(UIDragAndDrop dad)
	{
		// A drag begins as a tap; OnDragging turns it into a drag only if the pointer moves.
		IsOnDragging = false;

		UpdateColor(PressedColor, false); // 손을 떼면 원래의 색상으로 돌아가도록 설정한다.
	}

	/// <summary>
	/// Dragging시 Dragging 변수를 True해서 Swipe 중이라는 표시를 한다.
	/// </summary>
	/// <param name="dad"></param>
	protected void OnDragging(UIDragAndDrop dad)
	{
		IsOnDragging = true;
	}

	/// <summary>
	/// Normalized 좌표를 구해서 Touch Position을 계산한다. State를 변경하는지 Refreash시키는지 결정한다.
	/// Dragging 변수가 False일 경우 좌표와 상관 없이 상태값을 변경하여 Click 동작시키는 역할을 한다.
	/// </summary>
	/// <param name="dad"></param>
	protected void OnDragDrop(UIDragAndDrop dad)
	{
		// Called before the state may flip, so the handle returns to its normal or disabled color
		// on release.
		UpdateColor(IsEnabled ? EnableColor : DisableColor, false);

		if(IsOnDragging)
		{
			Vector2 pos = dad.NormalizedPos; // 정규화된 위치값을 넘겨준다.
			float localPos = dad.UseX ? pos.x : pos.y;

			// currentPos is always exactly 0 or 1, so comparing with 0 is exact.
			float currentPos = CalcNormalPos(Chk.isChecked, Inverse);

			if(currentPos == 0)
			{
				// From( Off ) TO( On )
				if(localPos > CheckDistance)
				{
					Chk.OnUserToggle();
				}
				else
				{
					OnUpdateSwitch();
				}
			}
			else
			{
				// From( On ) TO( Off )
				if(localPos < 1 - CheckDistance)
				{
					Chk.OnUserToggle();
				}
				else
				{
					OnUpdateSwitch();
				}
			}
		}
		else
		{
			// A tap without movement toggles no matter where it lands.
			Chk.OnUserToggle();
		}
	}

	/// <summary>
	/// if State를 변경하는지 Refreash시키는지 결정해 Code를 가보자.
	/// </summary>
	/// <param name="flag"></param>
	protected void OnCheck(UICheckbox.FLAG flag)
	{
		OnUpdateSwitch();
	}

	/// <summary>
	/// Button Widget 컨터롤에서 Object가 차지할 수 있는 위치이면 TargetPos을 0또는 1로 설정해 위치 연산을 리퀘스트한다.
	/// Current Pos 수치가 Distance 만큼 차이가 나면 TargetPos에 지정한 좌표 리퀘스트를 삭제하여, Object를 Target 좌표로 이동시킨다.
	/// </summary>
	protected void OnUpdateSwitch()
	{
		if((bool)Button)
		{
			// Button.UseX || Button.UseY 이 둘 다 연관이 없다면 Object가 차지할 수 있는 위치가 아니므로 -1을 반환하여 연산을 지연시킨다.
			TargetPos = (Button.UseX || Button.UseY) ? CalcNormalPos(Chk.isChecked, Inverse) : -1.0f;

			if(TargetPos != -1)
			{
				Vector2 nowPos = Button.NormalizedPos;

				// If the handle already sits within 0.01 of the target on every used axis it is
				// snapped and the request cleared, so LateUpdate does nothing.
				if((!Button.UseX || Mathf.Abs(nowPos.x - TargetPos) < 0.01f) && (!Button.UseY || Mathf.Abs(nowPos.y - TargetPos) < 0.01f))
				{
					Button.NormalizedPos = new Vector2(TargetPos, TargetPos);
					TargetPos = -1.0f;
				}
			}
		}
	}

	/// <summary>
	/// ON, OFF 상태에 따라 변경되는 수치를 Inverse 설정까지 포함해서 반환하는 함수이다.
	/// </summary>
	/// <param name="on"></param>
	/// <param name="inverse"></param>
	/// <returns></returns>
	public static float CalcNormalPos(bool on, bool inverse)
	{
		float ret = on ? 1 : 0;
		return inverse ? 1.0f - ret : ret;
	}

	/// <summary>
	/// TargetPos을 0또는 1로 설정돼 이동이 완료하면 TargetPos는 -1로 초기화한다. 그 전에는 지속적으로 Button의 좌표를 갱신한다.
	/// Speed가 클수록 속도가 빨라지므로, Speed 값에 반비례하게 동작한다.
	/// </summary>
	void LateUpdate()
	{
		if(TargetPos != -1)
		{
			// Speed is the time for a full 0-to-1 slide; with 0.2 the handle moves 5 units per
			// second. A Speed of zero gives an infinite step.
			float delta = Time.deltaTime / Speed;
			Vector2 nowPos = Button.NormalizedPos;

			if(Button.UseX) nowPos.x += nowPos.x < TargetPos ? delta : -delta;
			if(Button.UseY) nowPos.y += nowPos.y < TargetPos ? delta : -delta;

			nowPos.x = Mathf.Clamp01(nowPos.x);
			nowPos.y = Mathf.Clamp01(nowPos.y);

			// With both axes used, reaching the target on either one ends the slide.
			if((Button.UseX && Mathf.Abs(nowPos.x - TargetPos) < 0.01f) || (Button.UseY && Mathf.Abs(nowPos.y - TargetPos) < 0.01f)) // 한계값 도달
			{
				// Both coordinates get the target; the unused axis is expected to be ignored by
				// the handle.
				Button.NormalizedPos = new Vector2(TargetPos, TargetPos);
				TargetPos = -1.0f;
			}
			else
			{
				Button.NormalizedPos = nowPos;
			}
		}
	}

	/// <summary>
	/// Body와 Face Sprite의 전반적인 색상을 변경-갱신하는 함수이다.
	/// </summary>
	protected void UpdateColor(Color color, bool body)
	{
		// ButtonWidgets is null until Awake finds a Button, so this loop is skipped without one.
		if(ButtonWidgets != null)
		for(int i = 0, max = ButtonWidgets.Length; i != max; ++i)
		{
			UIWidget sp = ButtonWidgets[i];

			if(Chk.checkSprite == sp) // ghost widget 변경
			{
				// The check mark is recolored only while shown so its hidden state is left alone.
				if(Chk.isChecked) sp.color = color;
			}
			else
			{
				sp.color = color;
			}
		}

		if(body && ChkWidgets != null)
		{
			for(int i = 0, max = ChkWidgets.Length; i != max; ++i)
			{
				UIWidget sp = ChkWidgets[i];

				if(Chk.checkSprite == sp)
				{
					if(Chk.isChecked)
					{
						sp.color = color;
					}
					else
					{
						// The hidden check mark gets the new tint but keeps its alpha, so it stays
						// invisible.
						Color tmp = sp.color;
						tmp.r = color.r;
						tmp.g = color.g;
						tmp.b = color.b;
						sp.color = tmp;
					}
				}
				else
				{
					sp.color = color;
				}
			}
		}
	}

	/// <summary>
	/// Widget 대한 색상을 즉시 갱신시키는 함수이다.
	/// </summary>
	public void UpdateImmediate()
	{
		if((bool)Button)
		{
			float v = CalcNormalPos(Chk.isChecked, Inverse);
			Button.NormalizedPos = new Vector2(v, v);

			TargetPos = -1;
		}
	}

	#endregion // Unity_Functions
}
