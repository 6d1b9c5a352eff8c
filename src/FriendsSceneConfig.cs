/*
 * Holds the friends scene's editor-assigned references: the main panel, the send and receive lists
 * with their tab buttons, the gift popup, and the boxes shown per tab.
 */
using UnityEngine;

public class FriendsSceneConfig : SceneUnityConfig
{
	public Transform					m_MainPanel;

	public UIDraggableCircularPanel		m_SendGiftPanel;
	public UIDraggableCircularPanel		m_RecvGiftPanel;
	public GameObject					BtnSendGift;
	public UILabel						BtnSendGiftLabel;
	public UISprite						BtnSendGiftSprite;
	public GameObject					BtnRecvGift;
	public UILabel						BtnRecvGiftLabel;
	public UISprite						BtnRecvGiftSprite;

	public FriendsAction				m_FriendsAction;

	public GiftPopup					Giftpopup;

	public GameObject BtnGiftItem;
	public GameObject SendGiftBox;
	public GameObject RecvGiftBox;
}
