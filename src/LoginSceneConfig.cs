/*
 * Holds the login scene's main panel, status label and login button references for scene code.
 */
using UnityEngine;

public class LoginSceneConfig : SceneUnityConfig
{
	public UIPanel MainPanel;
	public GameObject BtnNextSceneRect;
	public UILabel TextStatus;
	public GameObject BtnKakaoLogin;
	public GameObject BtnGuestLogin;
}
