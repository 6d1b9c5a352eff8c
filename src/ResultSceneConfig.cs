/*
 * Inspector-assigned references ResultScene uses: panel, three pages, profile view, eyecatch slot
 * and mini eyecatch sprites.
 */
using UnityEngine;

public class ResultSceneConfig : SceneUnityConfig
{
	public UIPanel MainPanel;

	public ResultPage Result;
	public ResultRankingSwitchPage RankingSwitch;
	public ResultRankingPage Ranking;

	public DJProfileView DJView;

	public GameObject EyecatchSlot;
	public UISprite ImgMiniEyecatch;
	public UISprite[] IconMiniEyecatchStarGrades;
}
