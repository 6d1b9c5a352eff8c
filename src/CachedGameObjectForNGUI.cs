/*
 * Holds a GameObject together with its Transform, its Animation, the AnimationState of that
 * Animation's current clip and its UISprite, so callers can read components without looking them
 * up again. Rebuild fills all five fields from a target, or clears them all when the target is
 * null or destroyed. ChangeAnim keeps defaultAnimState in step with the clip it switches to. The
 * bool conversion checks only that the wrapper reference is not null, so the wrapped GameObject
 * has to be checked separately.
 */
using System;
using UnityEngine;


public sealed class CachedGameObjectForNGUI
{
    public GameObject gameObject;
    public Transform transform;
    public Animation animation;
    public AnimationState defaultAnimState;
    public UISprite sprite;


	public CachedGameObjectForNGUI()
	{}


	public CachedGameObjectForNGUI(GameObject gameObjectTarget)
	{
        this.Rebuild(gameObjectTarget);
	}


	public CachedGameObjectForNGUI(Transform transformTarget)
	{
        // Unity's bool test on the Transform also treats a destroyed one as missing, which gives
        // an empty cache.
        this.Rebuild((transformTarget) ? transformTarget.gameObject : null);
	}





    /// <summary>
    /// Re-reads the components from the stored object. If that object has been destroyed, all
    /// fields are cleared.
    /// </summary>
    public void Rebuild()
    {
        this.Rebuild(this.gameObject);
    }

    /// <summary>
    /// ゲームオブジェクトからキャッシュ再構成.
    /// こちらが保持するゲームオブジェクトがもう存在せず、
    /// 代わりのものを入れたいなら、こちらを使えばよい.
    /// </summary>
    /// <param name="gameObjectTarget"></param>
    public void Rebuild(GameObject gameObjectTarget)
	{
		if(gameObjectTarget)
		{
			gameObject = gameObjectTarget;
			transform = gameObjectTarget.transform;
			animation = gameObjectTarget.animation;
			if (animation && animation.clip)
			{
				defaultAnimState = animation[animation.clip.name];
			}
			else
			{
				defaultAnimState = null;
			}
            sprite = gameObjectTarget .GetComponent<UISprite>();
		}
		else
		{
			gameObject = null;
			transform = null;
			animation = null;
			defaultAnimState = null;
            sprite = null;
		}
	}

	public void ChangeAnim(string name)
	{
		if (animation)
		{
			AnimationClip clip = animation.GetClip(name);
			// Nothing changes when no clip has that name or when it is already the current clip.
			if (clip && animation.clip != clip)
			{
				animation.clip = clip;
				defaultAnimState = animation[animation.clip.name];
			}
		}
	}

	/// <summary>
	/// ゲームオブジェクトの削除.
	/// 秒数指定での遅延削除も可能.
	/// </summary>
	/// <param name="target">Target.</param>
	public static void Destroy(CachedGameObjectForNGUI target)
	{
		// target is tested only for null, while target.gameObject uses Unity's test, so an already
		// destroyed object is skipped.
		if(target && target.gameObject) {
            try
            {
                GameObject.Destroy(target.gameObject);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
	}


	public static void Destroy(CachedGameObjectForNGUI target, float t)
	{
		if(target && target.gameObject) {
            try
            {
                GameObject.Destroy(target.gameObject, t);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
	}


    /// <summary>
    /// NGUIのアニメ再生.
    /// </summary>
    /// <param name="play"></param>
    public void AnimationPlayAndShow(bool play)
	{
        if (play)
		{
            this.gameObject.SetActive(true);
            UnityExtension.ForcePlay(this.animation, true);
		}
		else
		{
            this.gameObject.SetActive(false);
		}
	}


    /// <summary>
    /// NGUIのアニメ再生.
    /// </summary>
    /// <param name="play"></param>
    public void AnimationPlayAndShow(bool play, float time)
	{
        if (play)
		{
            this.gameObject.SetActive(true);
            UnityExtension.ForcePlay(this.animation, time);
		}
		else
		{
            this.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// nullチェック
	/// </summary>
	/// <param name="exists">Exists.</param>
	public static implicit operator bool(CachedGameObjectForNGUI exists)
	{
		return !(null == exists);
	}

}
