/// <summary>
/// Supplies pooled UIPolySprite objects and updates their geometry on request. OnMakePool builds
/// the pool with SpriteMaxCount and a factory that creates a hidden UIPolySprite under the panel at
/// the next free depth, with an identity local transform, the panel's layer, the set's atlas and
/// its first sprite, and a name made of the set name and a three-digit allocation count, then moves
/// it under ObjectBase when one is set. RenderPoly fetches the cache for a key, passes the geometry
/// and the sprite name at sprIdx to UpdatePloy, sets the depth and returns the sprite, or null when
/// the cached sprite is not a UIPolySprite.
/// </summary>
public class UIPolySpriteSet : UISpriteSet
{
    protected override void OnMakePool()
    {
        this.Pool = new CachedPool<SpriteCache>(
            this.SpriteMaxCount,
            (p) =>
            {
                var cache = new SpriteCache();
                cache.use = false;
                UnityEngine.GameObject goParent = Panel.gameObject;
                int depth = NGUITools.CalculateNextDepth(goParent);
                var s = NGUITools.AddChild<UIPolySprite>(goParent);
                s.depth = depth;
                var t = s.transform;
                t.localPosition = UnityEngine.Vector3.zero;
                t.localRotation = UnityEngine.Quaternion.identity;
                t.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                s.gameObject.layer = goParent.layer;
                s.atlas = this.Atlas;
                s.spriteName = this.Atlas.spriteList[0].name;
               
                cache.sprite = s;
                cache.sprite.name = string.Format("{0}_ps{1:D3}", this.name, p.AllocCount);
                cache.sprite.pivot = this.SpritePivot;;
                cache.sprite.gameObject.SetActive(false);
                cache.deltaTime = 0f;
                cache.sprIdx = 0;

                if (null != this.ObjectBase)
                    cache.sprite.transform.parent = this.ObjectBase.transform;
                else
                    cache.sprite.transform.parent = Panel.transform;
                return cache;
            });
    }

    public UIPolySprite RenderPoly(int key, FixedValueArray<UnityEngine.Vector3> points, FixedValueArray<UnityEngine.Vector2> uvs, int startIdx, int sprIdx, int depth)
    {
        var spr_cache = GetSpriteCache(key);
        var ploy_spr = spr_cache.sprite as UIPolySprite;
        if (ploy_spr)
        {
            var sp = SpriteNames[sprIdx];
            ploy_spr.UpdatePloy(points, uvs, startIdx, sp);
            ploy_spr.depth = depth;
            return ploy_spr;
        }
        return null;
    }
}
