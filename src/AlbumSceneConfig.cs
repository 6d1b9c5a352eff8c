/*
 * Holds the album scene's inspector-assigned references. In OnAwake it caches the UIButton and
 * UISprite components of the playback buttons, so scene code can reach them through read-only
 * properties. OnAwake also empties the time slider's fill and hides its thumb, so the seek bar
 * starts blank.
 */
using UnityEngine;

public sealed class AlbumSceneConfig : SceneUnityConfig
{
	protected override void OnAwake()
	{
		// BtnMovie gets only a UIButton cached; the six transport buttons below get both a
		// UIButton and a UISprite.
		BtnMovieComponent = BtnMovie.GetComponent<UIButton>();
		BtnPlayComponent = BtnPlay.GetComponent<UIButton>();
		BtnPauseComponent = BtnPause.GetComponent<UIButton>();
		BtnPrevComponent = BtnPrev.GetComponent<UIButton>();
		BtnNextComponent = BtnNext.GetComponent<UIButton>();
		BtnLoopComponent = BtnLoop.GetComponent<UIButton>();
		BtnShuffleComponent = BtnShuffle.GetComponent<UIButton>();

		BtnPlaySpr = BtnPlay.GetComponent<UISprite>();
		BtnPauseSpr = BtnPause.GetComponent<UISprite>();
		BtnPrevSpr = BtnPrev.GetComponent<UISprite>();
		BtnNextSpr = BtnNext.GetComponent<UISprite>();
		BtnLoopSpr = BtnLoop.GetComponent<UISprite>();
		BtnShuffleSpr = BtnShuffle.GetComponent<UISprite>();

		SlideTimeControlGauge.fillAmount = 0f;
		SlideTimeControlThumb.SetActive(false);
	}

	/// <summary>
	/// Assigned in OnAwake; the private setter keeps other code from replacing the cached
	/// component.
	/// </summary>
	public UIButton BtnMovieComponent { get; private set; }

	public UIButton BtnPlayComponent { get; private set; }

	public UIButton BtnPauseComponent { get; private set; }

	public UIButton BtnPrevComponent { get; private set; }

	public UIButton BtnNextComponent { get; private set; }

	public UIButton BtnLoopComponent { get; private set; }

	public UIButton BtnShuffleComponent { get; private set; }

	public UISprite BtnPlaySpr { get; private set; }

	public UISprite BtnPauseSpr { get; private set; }

	public UISprite BtnPrevSpr { get; private set; }

	public UISprite BtnNextSpr { get; private set; }

	public UISprite BtnLoopSpr { get; private set; }

	public UISprite BtnShuffleSpr { get; private set; }

	public UIPanel MainPanel;

	public GameObject TopBar;

	/// <summary>
	/// Row objects for the disc list; each AlbumSceneCell shows one disc through its OpenAndUpdate
	/// and Close.
	/// </summary>
	public AlbumSceneCell[] Cells;
	public UIDraggableCircularPanel CellList;

	public UIDraggablePanel LyricsPanel;
	public UILabel LyricsLabel;
	public GameObject LyricsDragDummy;

	public UILabel TextName;
	public UILabel TextArtist;
	public GameObject BtnBack;

	public DJProfileView DJView;

	public GameObject BtnMovie;

	public GameObject BtnPlay;
	public GameObject BtnPause;
	public GameObject BtnPrev;
	public GameObject BtnNext;
	public GameObject BtnLoop;
	public GameObject BtnShuffle;

	/// <summary>
	/// Minutes and seconds of the playback time are shown in two separate number widgets next to
	/// the slider.
	/// </summary>
	public UINumber NumTimeControlMin;
	public UINumber NumTimeControlSec;
	public UISlider SlideTimeControl;
	public GameObject SlideTimeControlThumb;
	public UIFilledSprite SlideTimeControlGauge;

	public GameObject BtnTabAllList;
	public GameObject BtnTabFavList;
	public UISprite ImgTabAllListSelect;
	public UISprite ImgTabFavListSelect;

	public GameObject BtnEyecat;

	public GameObject BtnEyecatShop;
	public GameObject BaseEyecatShop;

	public UISprite ImgEyecatBlack;
	public UITexture ImgEyecat;
	public UISprite ImgEyecatCd;
	public UISprite ImgEyecatFav;
	

	/// <summary>
	/// The two views the scene switches between; AlbumSceneMoviePage returns to the album view by
	/// calling the scene's OpenAlbumPage.
	/// </summary>
	public GameObject AlbumPage;
	public AlbumSceneMoviePage MoviePage;
}
