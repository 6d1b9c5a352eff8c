/*
 * Draws a looping animated effect on notes while fever is on. Once per frame, BeginRender turns
 * the time since fever started into seconds. Render uses that time to pick the animation frame and
 * draws one sprite at the note under the depth id the caller passes. EndRender closes the batch.
 */
using UnityEngine;
using TALRARA;

public class OBRAZOUnityFeverCoolbombEffect : MonoBehaviour
{
	public float		Duration;
	public UIBatchSprite FeverCoolbombEffectBatchSprite;
	public int Width;
	public int Height;
	protected float CurTime;

	protected float WidthScale;
	protected float HeightScale;

	public void SetNoteSkinAtlas(UIAtlas atlas)
	{
		FeverCoolbombEffectBatchSprite.ChangeAtlas(atlas);
	}

	public void BeginRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		// Milliseconds since fever start, converted to seconds: 5500 minus 3000 gives 2500 ms,
		// which is 2.5.
		CurTime = (float)scorePlayer.CurMsTime - (float)((DMQProgram)scorePlayer.Program).FeverStartMsTime;
		CurTime = CurTime * 0.001f;
		FeverCoolbombEffectBatchSprite.BeginUpdate();
	}

	public void EndRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		var sort = renderMgr.RenderNotesSorter.UpdateRenderingOrder();
		FeverCoolbombEffectBatchSprite.EndUpdate(sort);
	}

	public void Render(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent, int depth)
	{
		// 피버가 켜져있을떄만
		if(((DMQProgram)scorePlayer.Program).FeverState != DMQProgram.FEVER_STATE.On) return;

		Vector2 targetPos = noteEvent.RealPosition.ToVector2();

		// The phase is the fractional part of CurTime over Duration, scaled by the sprite count
		// minus one. For example, 9 sprites, a Duration of 1 and CurTime 2.5 give frame 4.
		int sprIdx = (int)((FeverCoolbombEffectBatchSprite.SpriteNames.Length - 1) * ((CurTime / Duration) % 1f));

		// sprite 초기화를 한다
		UIBatchSprite.DefaultSpriteCache defaultSpriteCache = FeverCoolbombEffectBatchSprite.RenderSprite(depth) as UIBatchSprite.DefaultSpriteCache;
		// Like the drag head, the effect is turned 180 degrees for notes not facing right.
		defaultSpriteCache.UpdatePositionAndRotation(NGUIPosition.PixelPosToNGUILocalPos(targetPos), WidthScale, HeightScale, FeverCoolbombEffectBatchSprite.SpriteDefaultPivot, Quaternion.Euler(0f, noteEvent.IsRight ? 0 : 180, 0f));
		defaultSpriteCache.UpdateUV(FeverCoolbombEffectBatchSprite, sprIdx);
		defaultSpriteCache.UpdateColor(renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick));
	}

	public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
	{
		float ResolutionScaleH = scorePlayer.ResolutionLineScaleH;
		WidthScale = Width * ResolutionScaleH;
		HeightScale = Height * ResolutionScaleH;
	}
}
