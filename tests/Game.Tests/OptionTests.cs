using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// Options: the switches and the calibration kept in opt.bin and read back at the next start, the calibration shown
// on opening; a coupon entered in OptionScene's popup: one the server stand-in knows gives its reward, an unknown one the error popup;
// the back key with the tutorial open closes the tutorial and stays on the options.
public class OptionTests
{
	[Fact]
	public void OptionsKeptInCacheAndReadBack()
	{
		Fresh();
		MyInfo.SetupOption();
		OptionData option = MyInfo.OPTION_INSTANCE;
		option.Speaker = false;
		option.KeySound = false;
		option.Calibration = -35;
		option.SaveCache();
		MyInfo.ShutdownOption();

		// The next start: defaults first, then the file.
		MyInfo.SetupOption();
		Assert.Equal((false, false, true, -35), (option.Speaker, option.KeySound, option.Video, option.Calibration));
		Assert.True(File.Exists(Application.temporaryCachePath + "/opt.bin"));
		MyInfo.ShutdownOption();
	}

	[Fact]
	public void KnownCouponIsRewardedUnknownGivesTheErrorPopup()
	{
		PastLogin(Prototype.BuildOptionScene);
		try
		{
			TDM.My.Option.Calibration = -40; // as a start reads it back (above)
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_OPTION, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_OPTION && SceneManager.IsStated);
			OptionSceneConfig conf = UnityEngine.Object.FindObjectsOfType<OptionSceneConfig>()[0];
			Assert.Equal("-40", conf.TextCalibration.text); // the slider reports its value once it starts

			// The coupon button, the code typed in the popup, its OK: the answer comes in the game's popup.
			CommonPopup popup = null;
			Func<string, string> enter = code =>
			{
				Click(conf.BtnCoupon.transform.FindChild("btn_cell").gameObject);
				popup = GameObject.Find("CommonPopup").GetComponent<CommonPopup>();
				Assert.Equal(CommonPopup.POPUP_TYPE.CouponBox, CommonPopup.PopupType);
				popup.CouponCodeInput.text = code;
				Click(popup.TwoButtonGreen);
				Frames(() => CommonPopup.IsOpened && CommonPopup.PopupType == CommonPopup.POPUP_TYPE.MessageBox);
				string text = popup.DefaultBoxText.text;
				Click(popup.OneButtonGreen);
				return text;
			};
			// WELCOME2026 is product 58003: item 85004 comes into the collection, named in the popup.
			Assert.Null(TDM.My.ItemCollection.FindMyItem(85004));
			Assert.Equal("SETTINGS_COUPON_005_SUCCESS Coupon Note Skin", enter("WELCOME2026"));
			Assert.NotNull(TDM.My.ItemCollection.FindMyItem(85004));
			Assert.Equal("SETTINGS_COUPON_006_ERROR1", enter("NOSUCHCODE"));
			Assert.Equal(0, PlayerLoop.ExceptionCount);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void BackWithTheTutorialOpenClosesOnlyTheTutorial()
	{
		PastLogin(Prototype.BuildOptionScene);
		try
		{
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_OPTION, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_OPTION && SceneManager.IsStated);
			var scene = (OptionScene)SceneManager.GetCurrentScene();
			Click(UnityEngine.Object.FindObjectsOfType<OptionSceneConfig>()[0].BtnTutorial);
			Frames(() => scene.LD.IngameTutorialPopup != null && scene.LD.IngameTutorialPopup.IsOpenCompleted && !SceneUnity.LockInputState);
			Input.SetKeyDown(KeyCode.Escape);
			Frames(() => !IngameTutorialPopup.IsLoaded);
			Assert.Equal(GameDefine.ENUM_SCENE_OPTION, SceneManager.CurrentSceneId);
			Assert.Equal(0, PlayerLoop.ExceptionCount);
		}
		finally
		{
			End();
		}
	}
}
