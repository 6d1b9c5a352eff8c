/// <summary>
/// Colorize a sprite.
/// </summary>
[UnityEngine.AddComponentMenu("NGUI/UI/Sprite Color")]
[UnityEngine.ExecuteInEditMode]
public class UISpriteColor : UnityEngine.MonoBehaviour
{
	~UISpriteColor() { }

    /// <summary>
    /// Colour as it was at Awake, before anything changed it.
    /// </summary>
    public UnityEngine.Color Initial
    {
        get;
        set;
    }

    protected UIWidget Widget;
    public UnityEngine.Color Color = new UnityEngine.Color(1, 1, 1);
    /// <summary>
    /// Last colour synced between Color and the widget; whichever side differs from it is treated
    /// as the one that changed.
    /// </summary>
    protected UnityEngine.Color Last = new UnityEngine.Color(1, 1, 1);

    void Awake()
    {
        // Awake looks only for a UISprite, while later lookups accept any UIWidget.
        if (null == this.Widget) this.Widget = this.GetComponent<UISprite>();
        this.Initial = this.Color;
    }

	void LateUpdate ()
	{
        if (UnityEngine.Application.isPlaying == false) return;
        if (this.enabled == false || this.gameObject.activeInHierarchy == false) return;


        if (null == this.Widget)
        {
            this.Widget = this.GetComponent<UIWidget>();
            if (null == this.Widget) 
                return;
        }

        UnityEngine.Color c;
        // A change to Color wins and is pushed to the widget; otherwise a change made directly on
        // the widget is copied back into Color.
        if (this.Last != this.Color)
        {
            this.Widget.color = c = this.Color;
            this.Last = c;
        }
        else if (this.Last != this.Widget.color)
        {
            this.Color = c = this.Widget.color;
            this.Last = c;
        }
	}

    public void ForceUpdate(UnityEngine.Color c)
    {
        if (null == this.Widget)
        {
            this.Widget = this.GetComponent<UIWidget>();
            if (null == this.Widget)
                return;
        }
        // All three are set together so the next LateUpdate finds nothing to sync.
        this.Widget.color = this.Last = this.Color = c;
    }
}
