/// <summary>
/// Colorize a group of widgets.
/// </summary>
[UnityEngine.ExecuteInEditMode]
[UnityEngine.AddComponentMenu("NGUI/UI/Sprite Color Group")]
public class UISpriteColorGroup : UnityEngine.MonoBehaviour
{    
    /// <summary>
    /// Roots whose widgets, inactive ones included, are coloured; an empty array or a null first
    /// entry means this object.
    /// </summary>
    public UnityEngine.GameObject[] Bases;
    public bool AlphaOnly = false;
    /// <summary>
    /// Alpha-only mode that only lowers a widget's alpha and never raises it.
    /// </summary>
    public bool AlphaHideAnim = false;
    protected FastArray<UIWidget[]> Widgets = new FastArray<UIWidget[]>(4);
    public UnityEngine.Color Color = new UnityEngine.Color(1, 1, 1);
    protected UnityEngine.Color Last = new UnityEngine.Color(1, 1, 1);

    public UnityEngine.Color Initial
    {
        get;
        protected set;
    }

    void Awake()
    {
        Refresh();
        // With AlphaHideAnim, Last starts equal to Color, so nothing is applied until Color's
        // alpha changes.
        if (AlphaHideAnim)
            Last = Color;
        this.Initial = Color;
    }

    public void Refresh()
    {
        if (UnityEngine.Object.ReferenceEquals(null, this.Bases) || 0 == this.Bases.Length)
        {
            this.Bases = new UnityEngine.GameObject[1];
        }

        if (null == this.Bases[0])
        {
            this.Bases[0] = this.gameObject;
        }

        this.Widgets.Clear();
        for (int i = 0, max = this.Bases.Length; i < max; ++i)
        {
            // Widget lists are cached here, so widgets added later are not coloured until Refresh
            // runs again.
            this.Widgets.Add(this.Bases[i].GetComponentsInChildren<UIWidget>(true));
        }
    }

    void LateUpdate()
    {
        if (UnityEngine.Application.isPlaying == false) return;
        if (this.enabled == false || this.gameObject.activeInHierarchy == false) return;

        // In either alpha mode only an alpha change triggers an update; otherwise any colour
        // change does.
        if (AlphaOnly || AlphaHideAnim)
        {
            if (this.Last.a != this.Color.a)
                this.FireUpdate();
        }
        else if (Last != Color)
            this.FireUpdate();
    }

    private void FireUpdate()
    {
        UnityEngine.Color c = Color;
        for (int i = 0, max = this.Widgets.Count; i < max; ++i)
        {
            UIWidget[] wigets = this.Widgets[i];
            for (int j = 0, max2 = wigets.Length; j < max2; ++j)
            {
                if (AlphaOnly || AlphaHideAnim)
                {
                    c = wigets[j].color;
                    // With Color alpha 0.5, a widget at alpha 1 drops to 0.5 while one at 0.3
                    // stays at 0.3.
                    if (AlphaHideAnim && c.a <= this.Color.a)
                        continue;
                    c.a = this.Color.a;
                    wigets[j].color = c;
                }
                else
                    wigets[j].color = c;
            }
        }
        // Recorded so LateUpdate stays idle until Color changes again.
        this.Last = this.Color;
    }
    public void ForceUpdate(UnityEngine.Color c)
    {
        this.Color = c;
        this.FireUpdate();
    }
}
