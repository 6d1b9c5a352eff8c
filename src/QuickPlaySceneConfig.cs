/*
 * Holds public references to the quick play scene's UI objects (panels, pages, page navigation,
 * sort, random and search buttons, keyboard input and pattern popup), with no methods of its own,
 * so other code reads and drives these fields.
 */
using UnityEngine;

public class QuickPlaySceneConfig : SceneUnityConfig
{
    public UIPanel MainPanel;       // 全体のパネル(位置合わせ用)

    public UIDraggableCircularPanel PagePanel;          // タイトル一覧パネル
    /// <summary>
    /// Page objects, held as an array with no count fixed by this class.
    /// </summary>
    public QuickPlayPage []Pages;

    public UIPanel PageNaviPanel;       // ページターゲット用パネル
    public UINumber PageNaviPos;        // ページナビ数値
    public UINumber PageNaviPosTooltip; // ページナビ数値toolatip
    /// <summary>
    /// Plain GameObject for the page navi scroll area, separate from its scroll bar component.
    /// </summary>
    public GameObject PageNaviScrollPanel;
    public UIScrollBar PageNaviScrollBar;   // ページナビスクロールバー
    /// <summary>
    /// An array, so several objects can each take press events.
    /// </summary>
    public GameObject[] PageNaviPress;         // ページナビPressイベント
    public GameObject PageNaviRecursiveEventReceiver;  // ページナビ伝搬用レシーバ
    public GameObject BtnPageNavi;      // ページナビボタン(Search Booon用)

    public GameObject BtnSortDefault;   // ソート(Default)
    public GameObject BtnSortDifficulty;// ソート(Difficulty)
    public GameObject BtnSortTitle;     // ソート(Title)
    public GameObject BtnSortArtist;    // ソート(Artist)

    public GameObject BtnSearchReturn;  // 検索画面へ戻るボタン
    public GameObject BtnRandom;        // ランダム選択
    public GameObject BtnSearch;        // 検索ボタン
    public UIInput SearchKeyboard;       // 検索画面キーボードInput
    public UILabel SearchKeyboardWindows;// 検索画面キーボードInputデフォルト文字列
    public QuickPlayPatternPopup PatternPopup;
}
