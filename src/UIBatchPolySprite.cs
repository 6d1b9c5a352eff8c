/*
 * Supplies a batch sprite whose pooled items are polygon caches: each holds its own vertex
 * positions, one shared set of four corner UVs and a single color. OnMakePool fills the pool with
 * these caches. Callers write vertex positions, set the start and count, and choose a sprite's UVs
 * through UpdateUV.
 */
using UnityEngine;

public class UIBatchPolySprite : UIBatchSprite {
    public class PolyCache : IBatchSpritable
    {
        #region impliment IBatchSpritable
        public bool Use { get; set; }
        public int Key { get; set; }
        public int Count
        {
            get
            {
                return count;
            }
        }
        public int Start
        {
            get
            {
                return start;
            }
        }
        public Vector2 GetPosition(int idx)
        {
            return pos[idx];
        }

        public Vector2 GetUV(int idx)
        {
            // The index wraps modulo 4, so every quad reuses the same corners; for example, vertex
            // 5 gets uv[1].
            return uv[idx % 4];
        }
        public Color32 GetColor(int idx)
        {
            // Every vertex gets the same color; idx is ignored.
            return color;
        }
        #endregion

        public float deltaTime;
        public int sprIdx;
        public Vector2[] pos;

        public int count;
        public int start;

        public Vector2[] uv = new Vector2[4];
        public Color32 color = Color.white;

        /// <summary>
        /// Returns the array itself, so writes to it change what GetPosition returns.
        /// </summary>
        public Vector2[] UpdatePoly()
        {
            return pos;
        }

        public void UpdateStartAndCount(int start, int cnt)
        {
            this.start = start;
            this.count = cnt;
        }

        public void UpdateUV( UIBatchPolySprite batchSprite, int sprIdx)
        {
            this.sprIdx = sprIdx;

            Rect rect = batchSprite.GetSpriteUV(sprIdx);
            // The corners run (xMax,yMax), (xMax,yMin), (xMin,yMin), (xMin,yMax), which is the
            // order GetUV cycles through.
            uv[0].x = rect.xMax;
            uv[0].y = rect.yMax;
            uv[1].x = rect.xMax;
            uv[1].y = rect.yMin;
            uv[2].x = rect.xMin;
            uv[2].y = rect.yMin;
            uv[3].x = rect.xMin;
            uv[3].y = rect.yMax;
        }
        public void UpdateUV(UIBatchSprite batchSprite, int sprIdx, int xMinOffset, int xMaxOffset, int yMinOffset, int yMaxOffset)
        {
            this.sprIdx = sprIdx;

            Rect rect = batchSprite.CalcSpriteUV(sprIdx, xMinOffset, xMaxOffset, yMinOffset, yMaxOffset);
            uv[0].x = rect.xMax;
            uv[0].y = rect.yMax;
            uv[1].x = rect.xMax;
            uv[1].y = rect.yMin;
            uv[2].x = rect.xMin;
            uv[2].y = rect.yMin;
            uv[3].x = rect.xMin;
            uv[3].y = rect.yMax;
        }
        public void UpdateColor( Color32 color )
        {
            this.color = color;
        }
    }

    /// <summary>
    /// Read only when a pool item is created: with 16, pos holds 64 vertices. Later changes do not
    /// resize existing caches.
    /// </summary>
    public int QuadCapacity = 16;

    protected override void OnMakePool()
    {
        Pool = new CachedPool<IBatchSpritable>( SpriteMaxCount, (p) => new PolyCache 
        {
            Key = 0,
            Use = false,
            deltaTime = 0.0f,
            sprIdx = 0,
            pos = new Vector2[QuadCapacity*4],
        });
    }
}
