/*
 * Draws ordinary notes as quads in one batched sprite. BeginRender opens the batch, Render is
 * called once per note to fill a sprite slot keyed by the note's unique id, and EndRender closes
 * the batch with the render manager's sort order. SetResolutionScale must run before Render,
 * because the two scale fields stay zero until it sets them. Each note also asks the timing effect
 * and the fever effect to draw, using ids one and two above its own.
 */
using UnityEngine;
using TALRARA;


public class OBRAZOUnityDefaultNoteRenderer : MonoBehaviour
{
	public UIBatchSprite		DefaultNoteBatchSprite;
	protected float			DefaultNoteWidthScale;
	protected float			DefaultNoteHeightScale;
	public float				DefaultNoteWidth = 64f;
	public float				DefaultNoteHeight = 64f;

	public void SetNoteSkinAtlas(UIAtlas atlas)
	{
		DefaultNoteBatchSprite.ChangeAtlas(atlas);
	}

	public void BeginRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		DefaultNoteBatchSprite.BeginUpdate();
	}

	public void EndRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		var sort = renderMgr.RenderNotesSorter.UpdateRenderingOrder();
		DefaultNoteBatchSprite.EndUpdate(sort);
	}

	public void Render(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
	{
		Vector2 pos = noteEvent.RealPosition.ToVector2();
		// The frame is chosen by the render manager from the number of sprite names in this batch,
		// so every note shares the same animation frame for the player's state.
		int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, DefaultNoteBatchSprite.SpriteNames.Length);
		int uniqueId = noteEvent.UniqueId;

		Color color = renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick);
		// Notes the manager marks invalid keep their tint but are drawn at half opacity, so an
		// alpha of 1 becomes 0.5.
		if(renderMgr.IsInvalid(scorePlayer, noteEvent.Tick))
			color.a *= 0.5f;

		// sprite 초기화를 한다
		UIBatchSprite.DefaultSpriteCache defaultSpriteCache = DefaultNoteBatchSprite.RenderSprite(uniqueId) as UIBatchSprite.DefaultSpriteCache;
		// A note facing right is mirrored by a 180 degree turn around the Y axis; all other notes
		// keep no rotation.
		defaultSpriteCache.UpdatePositionAndRotation(NGUIPosition.PixelPosToNGUILocalPos(pos), DefaultNoteWidthScale, DefaultNoteHeightScale, DefaultNoteBatchSprite.SpriteDefaultPivot, Quaternion.Euler(0f, noteEvent.IsRight ? 180 : 0, 0f));
		defaultSpriteCache.UpdateUV(DefaultNoteBatchSprite, sprIdx);
		defaultSpriteCache.UpdateColor(color);

		// The effect sprites use the note's id plus 1 and plus 2, so they get their own slots next
		// to the note.
		renderMgr.RendererNoteTimingEffect.Render(scorePlayer, renderMgr, noteEvent, DefaultNoteWidthScale, DefaultNoteHeightScale, uniqueId + 1);
		renderMgr.RendererFeverCoolbombEffect.Render(scorePlayer, renderMgr, noteEvent, uniqueId + 2);
	}

	public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
	{
		float ResolutionScaleH = scorePlayer.ResolutionLineScaleH;
		// Pixel size is multiplied by the horizontal line scale; for example, 64 with a scale of
		// 1.5 gives 96.
		DefaultNoteWidthScale = DefaultNoteWidth * ResolutionScaleH;
		DefaultNoteHeightScale = DefaultNoteHeight * ResolutionScaleH;
	}
}
