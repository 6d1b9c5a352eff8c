/*
 * Holds the Inspector references QuestScene uses to build its menu and detail pages.
 */
using UnityEngine;

public class QuestSceneConfig : SceneUnityConfig
{
	public UIPanel          MainPanel;

	// メニュー画面
	public GameObject       MenuBase;
	/// <summary>
	/// QuestScene reads indexes 0 to 2 as the Week, Game and Level slots.
	/// </summary>
	public QuestMenuSlot[]  MenuSlots;

	// 詳細画面
	public GameObject          DetailBase;
	public UIDraggablePanel    DetailTextPanel;
	public GameObject          DetailTextPanelDragControl;
	/// <summary>
	/// Its length caps how many missions the detail page can show.
	/// </summary>
	public QuestStampSlot[]    DetailStampSlots;
	public UILabel             DetailText;
	public UILabel             DetailTitleText;
	public UILabel             DetailCategoryText;
	public UISprite            DetailQuestCategoryIcon;
	public UISprite            DetailQuestTypeIcon;
	public GameObject          DetailMaxPointImg;
	public UINumber            DetailMaxPointNum;
	public GameObject          DetailQPointImg;
	public UINumber            DetailQPointNum;
	public GameObject          DetailDateImg;
	public UILabel             DetailDateText;
	public UISprite            DetailTagImg;
}
