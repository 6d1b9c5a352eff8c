/*
 * Plays a frame animation on a UISprite by mapping the animatable Current value to a sprite name.
 * RebuildSpriteList, run from Start, collects the atlas sprite names starting with FramePrefix, or
 * all names when the prefix is empty, sorts them and applies the current frame at once. LateUpdate
 * changes the sprite only when the integer part of Current differs from the last frame applied.
 */
using System.Collections.Generic;

[UnityEngine.ExecuteInEditMode]
[UnityEngine.AddComponentMenu("NGUI/UI/Sprite Frame")]
public class UISpriteFrame : UnityEngine.MonoBehaviour
{    
    public string FramePrefix;
    public float Current;
    protected UISprite sprite;
    protected List<string> frameList;
    protected int last = -1;

	~UISpriteFrame() { }

    void Start() { this.RebuildSpriteList(); }
    public void RebuildSpriteList()
    {
        if (null == this.sprite)
        {
            this.sprite = this.GetComponent<UISprite>();
            if (null == this.sprite)
            {
                return;
            }
        }
        if (null == this.frameList)
            this.frameList = new List<string>();
        this.frameList.Clear();

        if (this.sprite != null &&
            this.sprite.atlas != null)
        {
            List<UIAtlas.Sprite> spriteList = this.sprite.atlas.spriteList;
            for (int i = 0, max = spriteList.Count; i < max; i++)
            {
                UIAtlas.Sprite s = spriteList[i];

                if (string.IsNullOrEmpty(this.FramePrefix) ||
                    s.name.StartsWith(this.FramePrefix))
                {
                    this.frameList.Add(s.name);
                }
            }
            // Plain string sort, so frame10 comes before frame2 unless the numbers are
            // zero-padded.
            this.frameList.Sort();
        }
        // Forces the LateUpdate call below to apply the frame even if Current did not change.
        this.last = -1;
        this.LateUpdate();
    }
    
    void LateUpdate()
    {
        if (this.enabled == false || this.gameObject.activeInHierarchy == false) return;

        if (null == this.sprite)
        {
            this.sprite = this.GetComponent<UISprite>();
            if (null == this.sprite)
            {
                return;
            }
        }
        
        if (this.last != (int)this.Current)
        {
            // An index past the list leaves the sprite as it was, yet it is still recorded as
            // applied.
            if (null != this.frameList && this.frameList.Count > (int)this.Current)
            {
                this.sprite.spriteName = this.frameList[(int)this.Current];
            }
            this.last = (int)this.Current;
        }
    }
}
