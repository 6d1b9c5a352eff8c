/// <summary>
/// Keeps a scrollable list, laid out by a UIWidgetListSorter, inside a UIDraggablePanel's clipped
/// area. Reset runs from Awake when IsBuiltIn is set, or through Set when a new sorter is given. It
/// parents the sorter under the panel's transform at local (0, 0, ListSorterZ) with unit scale. It
/// then stretches DragObject along the sorter's axis to the list Length plus the panel's clip
/// softness, so the drag area covers the whole list, calls ResetFirstPosition on the panel and
/// moves the panel to ScrollStartPos on that same axis. With no sorter, the drag panel is disabled
/// instead. Each Update activates or deactivates every sorter widget to match whether the panel's
/// clip area shows it, switching only when the state differs.
/// </summary>
public class UIDraggableWidgetList : UnityEngine.MonoBehaviour
{
    public UIDraggablePanel DragPanel;
    public UIWidgetListSorter ListSorter;
    public UnityEngine.Transform DragObject;
    public float ScrollStartPos;
    public float ListSorterZ = -10;
    public bool IsBuiltIn = true;

    void Awake()
    {
        if (IsBuiltIn)
        {
            Reset();
        }        
    }

    public void Reset()
    {
        if (ListSorter)
        {
            DragPanel.enabled = true;

            if (ListSorter.transform.parent != DragPanel.panel.cachedTransform)
            {
                ListSorter.transform.parent = DragPanel.panel.cachedTransform;
            }

            ListSorter.transform.localPosition = new UnityEngine.Vector3(0, 0, ListSorterZ);
            ListSorter.transform.localScale = UnityEngine.Vector3.one;

            if (ListSorter.IsHorizontal)
            {
                UnityEngine.Vector3 scale = DragObject.localScale;
                scale.x = ListSorter.Length + DragPanel.panel.clipSoftness.x;
                DragObject.localScale = scale;

                DragPanel.ResetFirstPosition();

                UnityEngine.Vector3 pos = this.DragPanel.transform.localPosition;
                pos.x = this.ScrollStartPos;
                this.DragPanel.transform.localPosition = pos;
            }
            else
            {
                UnityEngine.Vector3 scale = DragObject.localScale;
                scale.y = ListSorter.Length + DragPanel.panel.clipSoftness.y;
                DragObject.localScale = scale;

                DragPanel.ResetFirstPosition();
                
                UnityEngine.Vector3 pos = this.DragPanel.transform.localPosition;
                pos.y = this.ScrollStartPos;
                this.DragPanel.transform.localPosition = pos;
            }
        }
        else
        {
            DragPanel.enabled = false;
        }
    }

    void Update()
    {
        if (ListSorter)
        {
            for (int i = 0, max = ListSorter.Widgets.Count; i < max; ++i)
            {
                UIWidget widget = ListSorter.Widgets[i];
                bool visible = DragPanel.panel.CheckVisible(widget);
                if (widget.gameObject.activeSelf && !visible)
                {
                    widget.gameObject.SetActive(false);
                }
                else if (!widget.gameObject.activeSelf && visible)
                {
                    widget.gameObject.SetActive(true);
                }
            }
        }
    }

    public void Set(UIWidgetListSorter sorter)
    {
        this.ListSorter = sorter;
        this.Reset();
    }
}
