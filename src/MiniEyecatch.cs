/*
 * Shows one song tile: Enable fills the jacket, title, artist, per-chart class icons and ribbons
 * from a DiscInfo and the player's play records, and Disable hides the tile's content. Awake wraps
 * the Inspector objects in cached NGUI wrappers. It has to run before Enable, SetClassInfo or
 * SetRibbonInfo touch Icon3, Icon4 or the ribbons. SetClassInfo picks the 3-line or 4-line icon
 * row for each recorded chart, and SetRibbonInfo toggles the three ribbons.
 */
using UnityEngine;

public sealed class MiniEyecatch : MonoBehaviour
{
	/// <summary>
	/// Indexed by the numeric value of ClassTable.Value, so only values 0 to 5 have a sprite name.
	/// </summary>
	public readonly string[] STR_CLASS_SPR_NAME = new string[]
	{
		"icon_f",
		"icon_d",
		"icon_c",
		"icon_b",
		"icon_a",
		"icon_s"
	};

	public GameObject			 Image_;
	public GameObject            DataRoot;
	public GameObject[]          Icon3_;
	public GameObject[]          Icon4_;
	public GameObject            Covers;
	public GameObject            RibbonNew_;
	public GameObject            RibbonFree_;
	public GameObject            RibbonEvent_;
	public UILabel               TitleName;
	public UILabel               ArtistName;
	public UIButtonMessage		 Button; // この中にUIButtonMessageとPositionOffsetがあるはず
	public BoxCollider			 ButtonCollider;

	/// <summary>
	/// These wrappers are built in Awake from the matching Inspector fields ending in an
	/// underscore, and stay null until then.
	/// </summary>
	public UISprite				 Image { get; private set; }
	public CachedGameObjectForNGUI[] Icon3 { get; private set; }
	public CachedGameObjectForNGUI[] Icon4 { get; private set; }
	public CachedGameObjectForNGUI   RibbonNew { get; private set; }
	public CachedGameObjectForNGUI   RibbonFree{ get; private set; }
	public CachedGameObjectForNGUI   RibbonEvent{get; private set; }
	public bool						IsEnabled { get; private set; }
	public bool						IsDisable { get{ return !this.IsEnabled; } }

	void Awake()
	{
		Image = Image_.GetComponent<UISprite>();
		Icon3 = new CachedGameObjectForNGUI[ Icon3_.Length ];
		Icon4 = new CachedGameObjectForNGUI[ Icon4_.Length ];
		for (int i = 0, iMax = Icon3_.Length; i != iMax; ++i)
		{
			Icon3[i] = new CachedGameObjectForNGUI( Icon3_[i] );
		}
		for (int i = 0, iMax = Icon4_.Length; i != iMax; ++i)
		{
			Icon4[i] = new CachedGameObjectForNGUI( Icon4_[i] );
		}
		RibbonNew  = new CachedGameObjectForNGUI( RibbonNew_ );
		RibbonFree = new CachedGameObjectForNGUI( RibbonFree_ );
		RibbonEvent= new CachedGameObjectForNGUI( RibbonEvent_ );
	}

	void Start ()
	{
	}

	public void Enable(DiscInfo discInfo)
	{
		this.IsEnabled = true;
		DataRoot.SetActive( true );
		this.Image.enabled = false;
		// The jacket stays hidden until the sprite callback reports it is set, so a half-loaded
		// image is not shown.
		this.Image.SetDlcSpriteName( discInfo.ResourceName, 0, (UISprite spr, int tg) => {
			this.Image.enabled = true;
		});

		// Discs that are not installed are drawn at 30% opacity.
		if( discInfo.IsInstalled )
		{
			Image.alpha = 1.0f;
		}
		else
		{
			Image.alpha = 0.3f;
		}

		// Every icon and ribbon is hidden first so nothing from a previously shown disc remains;
		// only recorded charts turn theirs back on.
		for (int i = 0, iMax = Icon3.Length; i != iMax; ++i)
		{
			Icon3[i].gameObject.SetActive( false );
		}
		for (int i = 0, iMax = Icon4.Length; i != iMax; ++i)
		{
			Icon4[i].gameObject.SetActive( false );
		}
		RibbonNew.gameObject.SetActive( false );
		RibbonFree.gameObject.SetActive( false );
		RibbonEvent.gameObject.SetActive( false );

		TitleName.text = discInfo.FullName;
		ArtistName.text= discInfo.MusicArtist;

		bool	  isNew   = true;
		bool	  isFree  = false;
		bool	  isEvent = false;
		
		// Walks every pattern from _3_1 up to MaxNum; any chart with a record clears the new flag
		// and shows its class icon.
		for( var pattern = DiscInfo.PATTERN_TYPE._3_1; pattern < DiscInfo.PATTERN_TYPE.MaxNum; ++pattern )
		{
			var  record = TDM.My.RecordCollection.GetRecord( discInfo.Id, pattern );
			if( record.WasRecorded )
			{
				isNew   = false;
				this.SetClassInfo( pattern, record.Class );
			}
		}
		
		if( isNew )
		{
		}
		if( isFree )
		{
		}
		if( isEvent )
		{
		}

		// isFree and isEvent are still false here, so the new ribbon is the only one that can
		// show, and only when no chart has a record.
		this.SetRibbonInfo( null, isNew, isFree, isEvent );
	}

	// 無効状態にする
	public void Disable()
	{
		DataRoot.SetActive( false );
		this.IsEnabled = false;
	}

	public void SetClassInfo( DiscInfo.PATTERN_TYPE patternType, ClassTable.Value class_ )
	{
		// On a 4-line chart the pattern value is shifted down by 3 to index Icon4, otherwise it
		// indexes Icon3 directly; for example a pattern value of 5 with a line count of 4 uses
		// Icon4[2].
		int			index    = DiscInfo.ToPatternLine( patternType );
		int			ci       = ( index == 4 ) ? ( (int)patternType - 3 )
						                          : (int)patternType;

		if( index == 4 )
		{
			this.Icon4[ci].gameObject.SetActive( true );
			this.Icon4[ci].sprite.spriteName = this.STR_CLASS_SPR_NAME[(int)class_];
		}
		else
		{
			this.Icon3[ci].gameObject.SetActive( true );
			this.Icon3[ci].sprite.spriteName = this.STR_CLASS_SPR_NAME[(int)class_];
		}

	}

	public void SetRibbonInfo( string spriteName, bool isNew, bool isFree, bool isEvent )
	{
		RibbonNew.gameObject.SetActive( isNew );
		RibbonFree.gameObject.SetActive( isFree );
		RibbonEvent.gameObject.SetActive( isEvent );
	}
}
