/*
 * Fills one quest menu button from a QuestInfo: category and type icons, title and first reward.
 * SetInfo decides whether the slot holds a quest and then calls SetReward, which shows at most one
 * reward badge. QuestScene also reads the static icon name tables for its detail page.
 */
using UnityEngine;

public class QuestMenuSlot : MonoBehaviour
{
	/// <summary>
	/// Indexed by QuestInfo.CATEGORY and QuestInfo.TYPE values; the Level category name gets a
	/// number appended.
	/// </summary>
	public static readonly string[] STR_ICON_CATEGORY = new string[]
	{ "q0_c_week", "q0_c_game", "q0_c_lv" };
	public static readonly string[] STR_ICON_TYPE = new string[]
	{ "q0_t_play", "q0_t_friend", "q0_t_etc" };
	
	public GameObject ImgMaxPoint;
	public UINumber   NumMaxPoint;
	public GameObject ImgQPoint;
	public UINumber   NumQPoint;
	public GameObject ImgDate;
	public UILabel    TextDate;
	public UILabel    TextCategory;
	public UILabel    TextTitle;
	public UISprite   ImgTag;

	public UISprite ImgQuestCategoryIcon;
	public UISprite ImgQuestTypeIcon;
	
	public UIButton   BtnSlotComponent { get; private set; }
	
	public QuestInfo.CATEGORY Category { get; protected set; }
	public QuestInfo.TYPE	  Type	   { get; protected set; }
	public int              Level    { get; protected set; }
	public bool				IsEnabled{ get; protected set; }
	
	void Awake()
	{
		BtnSlotComponent = GetComponent<UIButton>();
	}
	
	public void SetInfo( QuestInfo.CATEGORY category, QuestInfo qi )
	{
		var	str = STR_ICON_CATEGORY[(int)category];
		
		// Type and Level are reset first so an empty slot does not keep values from its previous
		// quest.
		this.Type = QuestInfo.TYPE.None;
		this.Level = 0;
		this.IsEnabled = QuestInfo.IsExists( qi );

		this.ImgQuestTypeIcon.gameObject.SetActive( this.IsEnabled );
		this.TextTitle.gameObject.SetActive( this.IsEnabled );
		this.ImgTag.gameObject.SetActive( false );
		
		this.Category = category;
		if( this.IsEnabled )
		{
			this.Type = qi.Type;
			if( category == QuestInfo.CATEGORY.Level )
			{
				this.Level = qi.Level;
				// Level quests use the category sprite name with the level appended, e.g. level 3
				// adds "3".
				str += Level;
			}
			
			this.ImgQuestCategoryIcon.SetDlcSpriteName( str );
			this.ImgQuestTypeIcon.SetDlcSpriteName( STR_ICON_TYPE[(int)this.Type] );
			this.TextTitle.text = qi.Name;

			var	rewn = qi.RewardSize;
			// Only the first reward is shown; a quest with no rewards clears the badges through
			// the None case.
			if( 0 < rewn )
			{
				this.SetReward( qi.GetRewardType( 0 ), qi.GetRewardValue( 0 ) );
			}
			else
			{
				this.SetReward( QuestInfo.REWARD_TYPE.None, -1 );
			}
		}
		else
		{
			if( category == QuestInfo.CATEGORY.Level )
			{
				// Without a quest the Level slot still needs a numbered sprite name, so it uses
				// 10.
				str += "10";
			}
			this.ImgQuestCategoryIcon.SetDlcSpriteName( str );
			
			this.SetReward( QuestInfo.REWARD_TYPE.None, -1 );
		}
	}

	public void SetReward( QuestInfo.REWARD_TYPE rewt, int rewv )
	{
		this.ImgMaxPoint.SetActive( false );
		this.ImgQPoint.SetActive( false );
		this.ImgDate.SetActive( false );

		switch( rewt )
		{
		case QuestInfo.REWARD_TYPE.MaxPoint:
			this.ImgMaxPoint.SetActive( true );
			// Values are clamped to what the badge can show, 0 to 9999 here and 0 to 999 for
			// QPoint, so -1 would read 0. Exp and Item leave every badge hidden.
			this.NumMaxPoint.Value = (uint)Mathf.Clamp( rewv, 0, 9999 );
			break;
		case QuestInfo.REWARD_TYPE.QPoint:
			this.ImgQPoint.SetActive( true );
			this.NumQPoint.Value = (uint)Mathf.Clamp( rewv, 0, 999 );
			break;
		case QuestInfo.REWARD_TYPE.Exp:
			break;
		case QuestInfo.REWARD_TYPE.Item:
			break;
		}
	}
}
