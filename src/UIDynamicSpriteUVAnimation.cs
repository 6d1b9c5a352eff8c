/// <summary>
/// Drives a UIDynamicSprite's offset rect from this component's serialized OffsetRect, which an
/// animation can key. Only in play mode, Update pushes the value to the sprite when it differs from
/// the last one pushed, and ResetUV copies the sprite's current rect back here.
/// </summary>
[UnityEngine.AddComponentMenu("NGUI/UI/Sprite (Dynamic) UV Animation")]
[UnityEngine.ExecuteInEditMode]
public class UIDynamicSpriteUVAnimation : UnityEngine.MonoBehaviour
{    
    public UnityEngine.Rect OffsetRect;
    
    protected UIDynamicSprite sprite;
    /// <summary>
    /// Last rect written to the sprite, compared each Update so unchanged values are not pushed
    /// again.
    /// </summary>
    protected UnityEngine.Rect last = new UnityEngine.Rect(0, 0, 0, 0);
    
	~UIDynamicSpriteUVAnimation() { }
    
    void Awake()
    {
        if (null == this.sprite)
            this.sprite = this.GetComponent<UIDynamicSprite>();
    }

    void Update()
    {
        if (UnityEngine.Application.isPlaying == false) return;
        if (this.enabled == false || this.gameObject.activeInHierarchy == false) return;

        if (null == this.sprite) this.sprite = this.GetComponent<UIDynamicSprite>();
        
        if (this.last != this.OffsetRect)
        {
            this.sprite.OffsetRect = this.OffsetRect;
            this.last = this.OffsetRect;
        }
    }
    
    public void ResetUV()
    {
        if (null == this.sprite) this.sprite = this.GetComponent<UIDynamicSprite>();
        if (null != this.sprite)
            this.OffsetRect = this.sprite.OffsetRect;
    }
}
