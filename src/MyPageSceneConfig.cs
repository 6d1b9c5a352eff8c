/*
 * Scene configuration that holds the my-page panels, the three page components and the tab
 * buttons, and wires them up on awake. OnAwake caches each tab's image button and builds a
 * two-entry radio group whose targets restyle tabs through OnTabSelect and OnTabDeselect. It also
 * fills Pages in PAGE enum order for MyPageScene to index by LD.CurrentPage.
 */
using System;
using UnityEngine;

public class MyPageSceneConfig : SceneUnityConfig
{
    [Serializable]
    public class Tab
    {
        public GameObject BtnTab;
        public UIImageButton BtnImg { get; set; }
        public UISprite Sprite;
        public string SpriteNameOn;
        public string SpriteNameOff;
    }

    public UIPanel MainPanel;

    public MyPageMainIntro MainIntro;
    public MyPageInventory Inventory;
    public MyPageAchievement Achievement;

    public MyPageScene.IPageInterface[] Pages { get; private set; }

    public GameObject TabBox;
    public Tab[] Tabs;

    public RadioGroup TabCategoryRadio { get; private set; }

    // ---------------------------------------------------------------- 
    public void OnTabSelect(int idx, int selectedIdx)
    {
        var tab = Tabs[idx];

        // Disabling the collider keeps the selected tab from being clicked again; OnTabDeselect
        // re-enables it.
        tab.BtnTab.collider.enabled = false;

        tab.Sprite.spriteName = tab.SpriteNameOn;
        // BtnTab may have no UIImageButton, in which case only the sprite changes.
        if (tab.BtnImg)
            tab.BtnImg.normalSprite = tab.SpriteNameOn;
    }

    // ---------------------------------------------------------------- 
    public void OnTabDeselect(int idx, int selectedIdx)
    {
        var tab = Tabs[idx];

        tab.BtnTab.collider.enabled = true;

        tab.Sprite.spriteName = tab.SpriteNameOff;
        if (tab.BtnImg)
            tab.BtnImg.normalSprite = tab.SpriteNameOff;
    }

    // ================================================================================ 
    protected override void OnAwake()
    {
        // Image buttons are looked up once here; BtnImg stays null for tabs without one.
        for (int i = 0, iend = Tabs.Length; i < iend; ++i)
        {
            Tabs[i].BtnImg = Tabs[i].BtnTab.GetComponent<UIImageButton>();
        }

        // One target per tab, indexed like Tabs, so Tabs needs at least two entries for Select(0)
        // and Select(1).
        TabCategoryRadio = new RadioGroup(
            new RadioGroup.Target[]
            {
                new RadioGroup.Target(OnTabSelect, OnTabDeselect),
                new RadioGroup.Target(OnTabSelect, OnTabDeselect),
            },
            -1
            );

        // 페이지
        Pages = new MyPageScene.IPageInterface[]
        {
            MainIntro,
            Inventory,
            Achievement,
            Inventory,
        };
    }
}
