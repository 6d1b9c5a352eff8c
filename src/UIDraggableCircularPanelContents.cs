/// <summary>
/// Circular drag on panel clipping area handler.
/// </summary>
[UnityEngine.ExecuteInEditMode]
[UnityEngine.AddComponentMenu("NGUI/Interaction/Drag Circular Panel Contents")]
public class UIDraggableCircularPanelContents : UnityEngine.MonoBehaviour {
	
	/// <summary>
	/// Receives the forwarded press and drag events; when left unset, Awake or Start fills it in.
	/// </summary>
	public UIDraggableCircularPanel draggableCircularPanel;
	
	/// <summary>
	/// Serialized panel reference that Awake uses once to find or add the circular panel component,
	/// after which it is cleared.
	/// </summary>
	[UnityEngine.HideInInspector][UnityEngine.SerializeField] private UIPanel panel;
	
	void Awake () {
		if (this.panel != null) {
			if (this.draggableCircularPanel == null) {
				this.draggableCircularPanel = this.panel.GetComponent<UIDraggableCircularPanel>();
				if (this.draggableCircularPanel == null) {
					this.draggableCircularPanel = this.panel.gameObject.AddComponent<UIDraggableCircularPanel>();
				}
			}
			// Cleared so this lookup in Awake happens only once for a serialized object.
			this.panel = null;
		}
	}
	
	void Start () {
		if (this.draggableCircularPanel == null) {
			// Falls back to the nearest UIDraggableCircularPanel on this object or one of its
			// parents.
			this.draggableCircularPanel = NGUITools.FindInParents<UIDraggableCircularPanel>(this.gameObject);
		}
	}
	
	/// <summary>
	/// True only while OnDrag sends its synthetic release, so that OnPress ignores the message
	/// instead of forwarding a release to the panel.
	/// </summary>
	bool block = false;
	
	void OnPress (bool pressed) {
		if (this.block) {
			return;
		}
		if (this.enabled && NGUITools.GetActive(this.gameObject) && this.draggableCircularPanel != null) {
			this.draggableCircularPanel.Press(pressed);
		}
	}
	void OnDrag (UnityEngine.Vector2 delta) {
		if (this.enabled && NGUITools.GetActive(this.gameObject) && this.draggableCircularPanel != null) {
			this.draggableCircularPanel.Drag(delta);
			
			// Reassigns the current touch's pressed object to the panel's game object.
			UICamera.currentTouch.pressed = this.draggableCircularPanel.gameObject;
			this.block = true;
			// Sends a release to this object's own handlers while block is set, so they drop their
			// press state and the panel is not told to release.
			this.gameObject.SendMessage("OnPress", false, UnityEngine.SendMessageOptions.DontRequireReceiver);
			this.block = false;
		}
	}
}
