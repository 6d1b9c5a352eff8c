/*
 * Shared game constants as plain ints: play modes, quick-play sort keys, difficulties and scene
 * ids, with the mode, difficulty and scene groups each ending in a MAX_NUM count. Platform state
 * comes from one entry point. Assigning BuildPlatform stores it and, for iPad or iPhone, sets
 * MajorPlatform, both NGUI screen options and the ResourcesLoader platform folder string. Those
 * derived properties have private setters and nothing else here writes them, so BuildPlatform must
 * be assigned before they are read. Until then MajorPlatform is Tablet, its zero value.
 */
using UnityEngine;

public static class GameDefine{
	/// <summary>
	/// NONE and 3_1 are both 0, so a zero mode reads as 3_1; MAX_NUM 6 counts modes 0 through 5.
	/// </summary>
	public		const	int		ENUM_MODE_NONE																		= 0;	// mode
	public		const	int		ENUM_MODE_3_1																			= 0;
	public		const	int		ENUM_MODE_3_2																			= 1;
	public		const	int		ENUM_MODE_3_3																			= 2;
	public		const	int		ENUM_MODE_4_1																			= 3;
	public		const	int		ENUM_MODE_4_2																			= 4;
	public		const	int		ENUM_MODE_4_3																			= 5;
	public		const	int		ENUM_MODE_MAX_NUM															= 6;

// Quick Play Setting OPTION
	public		const	int		ENUM_QP_SORT_TYPE_ID												= 0;
	public		const	int		ENUM_QP_SORT_TYPE_DIFFICULTY										= 1;
	public		const	int		ENUM_QP_SORT_TYPE_SONG											= 2;
	public		const	int		ENUM_QP_SORT_TYPE_ARTIST											= 3;

	/// <summary>
	/// As with modes, NONE aliases EASY at 0, and MAX_NUM 3 counts EASY, NORMAL and HARD.
	/// </summary>
	public		const	int		ENUM_DIFFICULTY_NONE															= 0;	// difficulty
	public		const	int		ENUM_DIFFICULTY_EASY																= 0;
	public		const	int		ENUM_DIFFICULTY_NORMAL														= 1;
	public		const	int		ENUM_DIFFICULTY_HARD															= 2;
	public		const	int		ENUM_DIFFICULTY_MAX_NUM													= 3;

	/// <summary>
	/// Scene ids run 0 through 15 with no gaps, so MAX_NUM 16 is their count.
	/// </summary>
	public		const	int		ENUM_SCENE_EMPTY																	= 0;	// script name
	public		const	int		ENUM_SCENE_ENTRY																		= 1;
	public		const	int		ENUM_SCENE_LOGIN																		= 2;
	public		const	int		ENUM_SCENE_TITLE																		= 3;
	public		const	int		ENUM_SCENE_MAIN_MENU																= 4;
	public		const	int		ENUM_SCENE_QUICK_PLAY															= 5;
	public		const	int		ENUM_SCENE_INGAME																	= 6;
	public		const	int		ENUM_SCENE_RESULT																	= 7;
	public		const	int		ENUM_SCENE_MYPAGE																	= 8;
	public		const	int		ENUM_SCENE_ALBUM																	= 9;
	public		const	int		ENUM_SCENE_SHOP																		= 10;
	public		const	int		ENUM_SCENE_FRIEND																	= 11;
	public		const	int		ENUM_SCENE_OPTION																	= 12;
	public		const	int		ENUM_SCENE_QUEST																	= 13;
	public		const	int		ENUM_SCENE_TOTAL_RANKING													= 14;
	public		const	int		ENUM_SCENE_TUTORIAL																= 15;
	public		const	int		ENUM_SCENE_MAX_NUM															= 16;

	public		const	int		ENUM_DMQ_SPECIAL_LUCKYBONUS										= 1;

    public enum MAJOR_PLATFORM {
        Tablet = 0,
        Phone,
        Desktop,
        WINDOWS,
        Cabinet,
        /// <summary>
        /// An alias, not a new member: WinPC is 3, the same value as WINDOWS, so the two compare
        /// equal.
        /// </summary>
        WinPC = WINDOWS, // the title's name for the Windows PC build
    }

    public enum CONTROLLER_ID { User = 0, } // touch type index given to OBRAZOInputBase

    public static MAJOR_PLATFORM MajorPlatform { get; private set; }

    public enum BUILD_PLATFORM { 
        iPad = 0,
        iPhone,
    }

    private static BUILD_PLATFORM BuildPlatform_;
    public static BUILD_PLATFORM BuildPlatform {
        get {
            return BuildPlatform_;
        }
        set {
            BuildPlatform_ = value;
            // Only the two named values are handled; any other cast value is stored but leaves the
            // derived properties as they were.
            switch (value) {
                case BUILD_PLATFORM.iPad:
                    MajorPlatform = MAJOR_PLATFORM.Tablet;
                    ScreenOption = NGUIScreen.OPTION.Default;
                    ScreenOptionUsingZ = NGUIScreen.OPTION.DefaultUsingZWithMiddle;

                    ResourcesLoader.STR_PLATFORM = "Tablet/";
                    break;
                case BUILD_PLATFORM.iPhone:
                    MajorPlatform = MAJOR_PLATFORM.Phone;
                    ScreenOption = NGUIScreen.OPTION.AspectRatio;
                    ScreenOptionUsingZ = NGUIScreen.OPTION.AspectRatioUsingZ;

                    ResourcesLoader.STR_PLATFORM = "Phone/";
                    break;
            }
        }
    }

    public static NGUIScreen.OPTION ScreenOption { get; private set; }
    public static NGUIScreen.OPTION ScreenOptionUsingZ { get; private set; }
}
