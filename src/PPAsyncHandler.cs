/*
 * A test screen that starts the plugin once in Start, then draws a menu of seven buttons every GUI
 * pass, each firing one plugin call. The callback overrides all write to one shared log string,
 * and the text area under the menu shows it. Each result replaces the last, so only the latest
 * callback is visible.
 */
using UnityEngine;

public class PPAsyncHandler : PPDelegate
{
	private string log = "no message yet.";
	void Start()
	{
		log = "Start test";
		bool ret = PPPlugController.initializePmangPlus("PPAsyncHandler", 1, "test_app_key", "test_app_secret",
				true, 1, Country.GLOBAL, false, ScreenOrientationPP.PORTRAIT, LogLevel.DEBUG, PG.PAYGATE, PopupBannerType.GOOGLEPLAY, "");
		// A false return is only logged. The menu is still drawn and its buttons still call the
		// plugin.
		if( ret == false ) Debug.Log("[OnGUI]::ERROR - initializePmangPlus ret:"+ret);

	}

	void Update()
	{

	}

	void OnGUI()
	{
		// The box spans y 10 to 260. The seven 30-pixel buttons run from y 40 to 250, so they all
		// fit inside it.
		GUI.Box(new Rect (10,10,300,250), "Loader Menu");
				
		if(GUI.Button(new Rect(20,40,280,30), "1. autoLogin")){
			PPPlugController.autoLogin();
		}
		if(GUI.Button(new Rect(20,70,280,30), "2. openLogin")){
			PPPlugController.openLogin();
		}
		
		if(GUI.Button(new Rect(20,100,280,30), "3. openHome")){
			PPPlugController.openHome(0);
		}

		if(GUI.Button(new Rect(20,130,280,30), "4. open Leaderboard")){
			PPPlugController.openLeaderboard();
		}

		if(GUI.Button(new Rect(20,160,280,30), "5. myProfile")){
			PPPlugController.myProfile();
		}

		if(GUI.Button(new Rect(20,190,280,30), "6. listAccounts")){
			PPPlugController.listAccounts();
		}

		if(GUI.Button(new Rect(20,220,280,30), "7. ResetDevice")){
			PPPlugController.resetDevice();
		}
		
		// OnGUI runs on every GUI event, so text set by a callback shows up on the next pass.
		GUI.TextArea(new Rect(10,270,300,300), log);
	}

	/// <summary>
	/// Each callback overwrites log instead of appending to it.
	/// </summary>
	public override void didAutoLogIn(string msg){
		log = "didAutoLogIn" + msg;
	}
	
	public override void didRetrieveMyProfile(string msg){
		log = "didRetrieveMyProfile" + msg;
	}
	
	public override void failedToRetrieveMyProfile(string msg){
		log = "failedToRetrieveMyProfile" + msg;
	}
	
	public override void didLogIn(string msg){
		log = "didLogIn: " + msg;
	}

	public override void failedToLogIn(string msg){
		log = "failedToLogIn: " + msg;
	}

	public override void didListAccounts(string msg){
		log = "didListAccounts: " + msg;
	}

	public override void failedToListAccounts(string msg){
		log = "failedToListAccounts: " + msg;
	}

	public override void didRequestAPI(string msg){
		log = "didRequestAPI: " + msg;
	}
	
}
