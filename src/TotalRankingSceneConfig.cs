/*
 * Holds the ranking screen's UI references, assigned in the editor. On awake it builds a radio
 * group with one target per tab, whose select and deselect callbacks swap each tab's button and
 * highlight images.
 */
using UnityEngine;

public class TotalRankingSceneConfig : SceneUnityConfig {
    //==============================
    // インスタンスが必要な物
    //==============================
    public RadioGroup TabCategoryRadio { get; protected set; }

    //==============================
    // エディタ上で設定しているもの
    //==============================

    //パネル
    public UIPanel MainPanel = null;

    // ランキング情報
    public GameObject ImgOutOfRank = null;

    public GameObject ImgMyRank = null;

    public UINumber NumMyRanking = null;

    public UILabel TextMyRankOrdinal = null;

    public GameObject MyRankStatusUp = null;

    public GameObject MyRankStatusHold = null;

    public GameObject MyRankStatusDown = null;

    public UILabel TextMyRankStatusUp = null;

    public UILabel TextMyRankStatusDown = null;

    public UILabel TextRankingUpdateTime = null;

    // カテゴリ
    [System.Serializable]
    public class Tab
    {
        public GameObject BtnTab = null;
        public GameObject ImgSelect = null;
        public GameObject ImgTheme = null;
    }
    /// <summary>
    /// Entries must follow CATEGORY order, because the scene uses a tab's index as its category.
    /// </summary>
    public Tab[] Tabs = null;

    public RankingSlot Rank1st = null;

    // ランキング
    public UIDraggableCircularPanel RankingList = null;

    /// <summary>
    /// Optional; the scene checks it for null before each use.
    /// </summary>
    public ItemPopup ItemPopup = null;

    /// <summary>
    /// The selected tab hides its button and shows its highlight and theme images. OnTabDeselect
    /// reverses this.
    /// </summary>
    public void OnTabSelect(int idx, int selectedIdx)
    {
        Tab tab = Tabs[idx];
        tab.BtnTab.SetActive(false);
        tab.ImgSelect.SetActive(true);
        tab.ImgTheme.SetActive(true);
    }

    public void OnTabDeselect(int idx, int selectedIdx)
    {
        Tab tab = Tabs[idx];
        tab.BtnTab.SetActive(true);
        tab.ImgSelect.SetActive(false);
        tab.ImgTheme.SetActive(false);
    }
    //==============================================
    // セットアップ
    // 実行時の初期化
    //==============================================
    protected override void OnAwake()
    {
        // Tabs must be assigned before awake. Each radio target index equals its tab index, which
        // is what SetCategory selects by.
        TabCategoryRadio = new RadioGroup();
        for (int i = 0, count = Tabs.Length; i < count; i++)
        {
            TabCategoryRadio.Targets.Add(new RadioGroup.Target(OnTabSelect, OnTabDeselect));
        }
    }
}
