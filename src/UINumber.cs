/*
 * Shows an unsigned number with the fixed set of child digit sprites. Init, run from Awake, builds
 * the ten digit sprite names from NumberSpriteNamePrefix, collects child UISprites sorted by their
 * numeric object names, measures their layout with CalculateBounds and then sets Value from
 * InitValue. The Value setter writes digits from the least significant into sprite 0 upward, pads
 * with zeros up to FillZero, hides unused sprites, and shows all nines when the number has more
 * digits than there are sprites. UpdatePivotPosition then moves the shown sprites so they line up
 * left, centre or right within the measured bounds.
 */
using System;

public class UINumber : UnityEngine.MonoBehaviour
{    
    public enum PivotType { Left, Center, Right, Fixed }
    public PivotType Pivot;

    public string NumberSpriteNamePrefix = string.Empty;
    /// <summary>
    /// Digit sprite names indexed by digit value, filled by Init.
    /// </summary>
    protected string[] NumberSpriteNames = new string[10];
    public int InitValue;
    /// <summary>
    /// Minimum digit count shown; missing high digits are drawn as zeros, capped by the number of
    /// sprites.
    /// </summary>
    public int FillZero;

    /// <summary>
    /// Area covered by all digit sprites, from CalculateBounds; ManualPosLeft and ManualPosRight
    /// can override its edges.
    /// </summary>
    protected UnityEngine.Rect Bounds;
    protected UnityEngine.Rect BoundsNumber;
    /// <summary>
    /// float.MaxValue means unset, in which case CalculateBounds stores the measured edge here.
    /// </summary>
    public float ManualPosLeft = float.MaxValue;
    public float ManualPosRight = float.MaxValue;
    /// <summary>
    /// Gap between neighbouring digits, derived so that all sprites together fill Bounds.
    /// </summary>
    protected float PaddingWidth;
    public FixedArray<CachedGameObjectForNGUI> NumberSprites
    {
        get;
        protected set;
    }
    public static uint CalcDigitCount(int value)
    {
        // Log10 plus one, truncated, counts digits of positive values: 999 gives 3.9996, so 3;
        // zero is handled apart because its logarithm is undefined.
        return value == 0 ? 1 : (uint)(UnityEngine.Mathf.Log10(value) + 1.0f);
    }
    public static uint CalcDigitCount(uint value) { return value == 0 ? 1 : (uint)(System.Math.Log10(value) + 1.0); }
    protected uint ValueBuff;
    public uint Value
    {
        get
        {
            return this.ValueBuff;
        }
        set
        {
            // With no sprites nothing can be shown, so the value and both lengths drop to zero.
            if (0 == this.NumberSprites.Count)
            {
                this.ValueBuff = 0;
                ValueLength = 0;
                ZeroLength = 0;
                return;
            }

            this.ValueBuff = value;
            // For example 407 gives ValueLength 3.
            ValueLength = (0 == value) ? 1 : (int)CalcDigitCount((int)value);
            ZeroLength = 0;

            bool on = (gameObject.activeInHierarchy && enabled);
            // More digits than sprites: every sprite shows 9 and ValueBuff is rebuilt as a run of
            // nines.
            if (this.NumberSprites.Count < this.ValueLength)
            {
                ValueLength = NumberSprites.Count;
                ValueBuff = 9;
                for (int i = 0; i < this.NumberSprites.Count; i++)
                {
                    this.ValueBuff *= 10;
                    this.ValueBuff += 9;

                    var spr = this.NumberSprites[i];
                    // A sprite is switched on only when this component is active and enabled and
                    // the sprite component itself is enabled.
                    if (on && spr.sprite.enabled && false == spr.gameObject.activeSelf)
                        spr.gameObject.SetActive(true);
                    spr.sprite.spriteName = this.NumberSpriteNames[9];
                }
                UpdatePivotPosition();
                return;
            }

            // Zero padding, e.g. FillZero 5, 6 sprites and value 42 give ZeroLength min(5, 6) - 2
            // = 3, so 00042 is shown.
            if (NumberSprites.Count > ValueLength && 0 != FillZero)
            {
                if (FillZero > ValueLength)
                    ZeroLength = Math.Min(FillZero, NumberSprites.Count) - ValueLength;
                else
                    ZeroLength = 0;
            }

            // Sprites past Length, which is ValueLength plus ZeroLength, are hidden.
            for (int d = Length; d < NumberSprites.Count; d++)
            {
                this.NumberSprites[d].gameObject.SetActive(false);
            }

            uint value_buff = this.ValueBuff;
            // Sprite i gets digit i counted from the right, so 407 puts 7, 0 and 4 into sprites 0,
            // 1 and 2.
            for (int i = 0, max = this.ValueLength; i < max; i++)
            {
                uint v = value_buff % 10;
                value_buff /= 10;
                var spr = this.NumberSprites[i];
                if (on && spr.sprite.enabled && false == spr.gameObject.activeSelf)
                    spr.gameObject.SetActive(true);
                spr.sprite.spriteName = this.NumberSpriteNames[v];
            }

            // Padding zeros go into the sprites directly above the highest real digit.
            for (int j = this.ValueLength, max = j + ZeroLength; j < max; j++)
            {
                var spr = this.NumberSprites[j];
                if (on && spr.sprite.enabled && false == spr.gameObject.activeSelf)
                    spr.gameObject.SetActive(true);
                spr.sprite.spriteName = this.NumberSpriteNames[0];
            }
            
            UpdatePivotPosition();
        }
    }
    /// <summary>
    /// Lays digits out from the right edge leftward. Center and Left shift by the width of the
    /// unused slots (all of it for Left, half for Center) so the visible digits line up.
    /// </summary>
    protected void UpdatePivotPosition()
    {
        // Fixed keeps the authored sprite positions.
        if (this.Pivot == PivotType.Fixed)
        {
            return;
        }
        // Width of the unused slots, e.g. 5 sprites showing 2 digits leave 3 empty slots.
        int EmptyNumberCount = NumberSprites.Count - Length;
        float width = (EmptyNumberCount * (BoundsNumber.width + PaddingWidth));

        float NumberWidth = BoundsNumber.width;
        float HWidth = NumberWidth * 0.5f;
        // Sprite 0, the ones digit, sits half a digit in from the right edge; Right keeps that,
        // Center moves it left by half the empty width and Left by all of it.
        float posX = Bounds.xMax - HWidth;
        if (this.Pivot == PivotType.Center)
        {
            posX -= width * 0.5f;
        }
        else if (this.Pivot == PivotType.Left)
        {
            posX -= width;
        }

        UnityEngine.Vector3 pos;
        float x;
        float scale = (NumberWidth + PaddingWidth);
        CachedGameObjectForNGUI spr = null;
        for (int i = 0, max = Length; i < max; i++)
        {
            spr = NumberSprites[i];
            pos = spr.transform.localPosition;
            // Each higher digit sits one digit width plus padding further left.
            x = -scale * i;
            x += posX;
            pos.x = x;
            spr.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Puts every sprite back at its full-width slot counted from the right edge, ignoring pivot;
    /// does nothing before Init or with a Fixed pivot.
    /// </summary>
    public void CleanPivotPosition()
    {
        if (null == this.NumberSprites)
        {
            return;
        }
        if (this.Pivot == PivotType.Fixed)
        {
            return;
        }
        int EmptyNumberCount = NumberSprites.Count - Length;
        float width = (EmptyNumberCount * (this.BoundsNumber.width));

        float NumberWidth = this.BoundsNumber.width;
        float HWidth = NumberWidth * 0.5f;
        float posX = this.Bounds.xMax - HWidth;

        UnityEngine.Vector3 pos;
        float x;
        float scale = (NumberWidth + this.PaddingWidth);
        CachedGameObjectForNGUI spr;
        for (int i = 0, max = this.NumberSprites.Count; i < max; i++)
        {
            spr = this.NumberSprites[i];
            // Entries whose transform is gone are skipped.
            if (spr.transform)
            {
                pos = spr.transform.localPosition;
                x = -scale * i;
                x += posX;
                pos.x = x;
                spr.transform.localPosition = pos;
            }
        }
    }

    public int ValueLength
    {
        get;
        protected set;
    }
    public int ZeroLength
    {
        get;
        protected set;
    }
    public int Length
    {
        get
        {
            return ValueLength + ZeroLength;
        }
    }
    public bool BuildManually = false;
    public bool BuildAuto = false;
    public bool BuildResetAuto = false;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        for (int i = 0; i < 10; ++i)
        {
            this.NumberSpriteNames[i] = this.NumberSpriteNamePrefix + i.ToString();
        }
        this.NumberSprites = new FixedArray<CachedGameObjectForNGUI>(transform.childCount);

		// Only children with a UISprite become digits; any other child is ignored.
		foreach (UnityEngine.Transform t in transform) {
			UnityEngine.GameObject g = t.gameObject;
			UISprite sprite = g.GetComponent<UISprite>();
			if (null != sprite) {
				this.NumberSprites.Add(new CachedGameObjectForNGUI(sprite.gameObject));
			}
		}

        NumberSprites.Sort(SortSprite);
        if (0 < NumberSprites.Count) CalculateBounds(); // blank placeholder art has no digits
        Refresh();
    }

    protected int SortSprite(CachedGameObjectForNGUI x, CachedGameObjectForNGUI y)
    {
        // Child objects must be named by integers, since int.Parse throws otherwise; the name sets
        // digit order, so the lowest name holds the ones digit.
        int x_i = int.Parse(x.gameObject.name);
        int y_i = int.Parse(y.gameObject.name);
        return (x_i < y_i) ? -1 : (x_i > y_i) ? 1 : 0;
    }

    protected void CalculateBounds()
    {
        // Sprite 0's scale is taken as the digit size, the last sprite as the left end and sprite
        // 0 as the right end.
        float x = NumberSprites[0].transform.localScale.x;
        float HWidth = x * 0.5f;
        float HHeight = NumberSprites[0].transform.localScale.y * 0.5f;
        UnityEngine.Vector3 left = NumberSprites[NumberSprites.Count - 1].transform.localPosition;
        UnityEngine.Vector3 right = NumberSprites[0].transform.localPosition;

        BoundsNumber.xMin = -HWidth;
        BoundsNumber.xMax = HWidth;
        BoundsNumber.yMin = HHeight;
        BoundsNumber.yMax = -HHeight;
        Bounds = BoundsNumber;
        Bounds.xMin += left.x;
        Bounds.xMax += right.x;
        Bounds.yMin += left.y;
        Bounds.yMax += left.y;
        if (ManualPosLeft != float.MaxValue)
            Bounds.xMin = ManualPosLeft;
        else
            ManualPosLeft = Bounds.xMin;
        if (ManualPosRight != float.MaxValue)
            Bounds.xMax = ManualPosRight;
        else
            ManualPosRight = Bounds.xMax;

        // Leftover width is spread over the gaps: bounds width 100 with 4 digits of width 20
        // leaves 20, so each of the 3 gaps is about 6.67.
        if (1 < NumberSprites.Count)
        {
            float width = Bounds.width;
            float width_num = x * NumberSprites.Count;
            float margin = width - width_num;
            PaddingWidth = margin / (NumberSprites.Count - 1);
        }
        else
            PaddingWidth = 0;
    }

    public void Refresh()
    {
        // Goes through the Value setter, which redraws and repositions the digits.
        this.Value = (uint)this.InitValue;
    }

    void OnEnable()
    {
        // Only the first Length sprites, the ones in use, are toggled along with this component.
        for (int i = 0; i < Length; i++)
        {
            NumberSprites[i].gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < Length; i++)
        {
            // Unity's null check skips sprites whose objects are already destroyed.
            if (NumberSprites[i].gameObject)
            {
                NumberSprites[i].gameObject.SetActive(false);
            }
        }
    }
}
