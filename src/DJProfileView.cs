/*
 * Profile widget showing a photo, name, level icon and experience gauge. Every live instance is
 * registered in the static InstList, and a new one copies the most recently registered instance on
 * Awake. A photo load started by any instance writes its result into all registered instances, so
 * every copy on screen shows the same picture.
 */
using System.Collections.Generic;
using UnityEngine;

public class DJProfileView : MonoBehaviour
{
	protected static FastArray<DJProfileView> InstList = new FastArray<DJProfileView>(4);
	protected static bool IsExists { get { return 0 < InstList.Count; } }

	public UITexture ImgPhoto;
	public UISprite IconLevel;
	public UINumber NumLevel;
	public UILabel TextName;
	public UIFilledSprite GaugeExp;
	public Transform GaugeTail;

	public static readonly string[] STR_LEVEL_ICON = new string[]
	{
		"icon_level001",
		"icon_level010",
		"icon_level020",
		"icon_level030",
		"icon_level040",
		"icon_level050",
		"icon_level060",
		"icon_level070",
		"icon_level080",
		"icon_level090",
		"icon_level100"
	};

	private WWWImage.Result ImgRamCache = null;
	//------------------------------------

	public void Setup(string photoUrl, string name, int level, float expRatio)
	{
		SetPhoto(photoUrl);
		SetName(name);
		SetLevel(level, expRatio);
	}
	//------------------------------------

	private void Awake()
	{
		// Copies the last added instance before registering itself, so it starts with that
		// instance's photo, name and level.
		if (IsExists)
			Copy(InstList[InstList.Count - 1]);

		InstList.Add(this);

		ImgPhoto.gameObject.SetActive(true);
	}
	//----

	private void OnDestroy()
	{
		InstList.Remove(this);
	}
	//------------------------------------

	public bool IsOpened
	{
		get
		{
			return gameObject.activeSelf;
		}
	}
	//----

	public void Open()
	{
		gameObject.SetActive(true);
	}
	//----

	public void Close()
	{
		gameObject.SetActive(false);
	}
	//------------------------------------

	public void Copy(DJProfileView rhs)
	{
		WWWImage.Result.Assign(ref ImgRamCache, rhs.ImgRamCache);

		ImgPhoto.mainTexture = rhs.ImgPhoto.mainTexture;

		SetName(rhs.TextName.text);
		SetLevel((int)rhs.NumLevel.Value, rhs.GaugeExp.fillAmount);
	}
	//----

	public void SetPhoto(string photoUrl)
	{
		// The held cache entry is released first. With a null or empty URL, no new load starts and
		// the photo keeps its current texture and visibility.
		WWWImage.Result.Assign(ref ImgRamCache, null);
		
		if (!string.IsNullOrEmpty(photoUrl))
		{
			// The photo stays hidden until the load finishes, and is shown again only on success.
			ImgPhoto.gameObject.SetActive(false);

			WWWImage.LoadFrom_RAM_or_WWW_Solo(photoUrl, 0, delegate(WWWImage.Result ret)
				{
					if (IsExists)
					{
						int n = InstList.Count;
						for (int i = 0; i < n; ++i)
						{
							var inst = InstList[i];
							inst.ImgPhoto.gameObject.SetActive(ret.Value.IsSucceed);
							inst.ImgPhoto.mainTexture = ret.Value.Texture;
							
							// A failed load stores null, so no cache entry is kept for it.
							WWWImage.Result.Assign(ref inst.ImgRamCache, (ret.Value.IsSucceed) ? ret : null);

						}
					}
				});
		}
	}
	//----

	public void SetName(string name)
	{
		TextName.text = name;
	}
	//----

	public void SetLevel(int level, float expRatio)
	{
		// Clamping keeps both the gauge and the tail inside 0..1; for example, 1.3 becomes 1.
		expRatio = Mathf.Clamp01(expRatio);

		NumLevel.Value = (uint)level;
		GaugeExp.fillAmount = expRatio;

		Vector3 pos = GaugeTail.localPosition;
		// The tail's local x equals the ratio, so it moves from 0 to 1 in local units along with
		// the fill.
		pos.x = expRatio;
		GaugeTail.localPosition = pos;

		IconLevel.spriteName = GetLevelIconSprName(level);
	}
	//------------------------------------

	public static string GetLevelIconSprName(int level)
	{
		return STR_LEVEL_ICON[CalcLevelIconTier(level)];
	}
	//----

	public static int CalcLevelIconTier(int level)
	{
		// Tiers step every ten levels, but tier 9 stops at 98. Level 45 gives 4 (icon_level040),
		// 98 gives 9, and 99 or higher gives 10.
		if (10 > level)
			return 0;
		if (20 > level) return 1;
		if (30 > level) return 2;
		if (40 > level) return 3;
		if (50 > level) return 4;
		if (60 > level) return 5;
		if (70 > level) return 6;
		if (80 > level) return 7;
		if (90 > level) return 8;
		if (99 > level) return 9;

		return 10;
	}
}
