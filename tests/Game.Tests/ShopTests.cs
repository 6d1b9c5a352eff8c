using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// TPM's own purchase flow through the common popup: a song bought with MAX points (the question names it and its
// price) is paid, owned and downloaded;
// a too dear item ends in the shortage popup, whose charge button reaches the caller; a guest is stopped.
public class ShopTests
{
	// Waits for the popup's button, then presses it as the scene hands the click on.
	static void Press(string button)
	{
		Frames(() => CommonPopup.IsOpened && GameObject.Find(button) != null);
		CommonPopup.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, GameObject.Find(button));
	}

	static void Start()
	{
		TPM.Terminate();
		PastLogin();
	}

	[Fact]
	public void SongBoughtWithMaxPointsIsPaidOwnedAndDownloaded()
	{
		Start();
		try
		{
			// Pulse Drive (song 6, product 1006): 1000 MAX, not owned by the test account (3000 MAX).
			DiscInfo disc = TDM.DiscStock[6];
			Assert.False(disc.IsHaved);
			TPM.STATE result = TPM.STATE.None;
			TPM.Open(TDM.ItemTable.GetSimpleProductByItemId(6), null, s => result = s);
			Frames(() => GameObject.Find("DefaultBoxText") != null);
			Assert.Equal("ITEMSHOP_POPUP_001_BUYITEM Pulse Drive ITEMSHOP_007_PRICE_MAX 1000", GameObject.Find("DefaultBoxText").GetComponent<UILabel>().text);
			Press("TwoButtonGreen");	// buy
			Press("OneButtonGreen");	// bought: download
			Press("OneButtonGreen");	// downloaded
			Frames(() => result != TPM.STATE.None);

			Assert.Equal(TPM.STATE.Complete, result);
			Assert.Equal(2000, TDM.My.Point);
			Assert.True(disc.IsHaved);
			Assert.True(disc.IsInstalled);
			Assert.True(File.Exists(disc.InstallPathFull) && File.Exists(disc.FullEyecatchPathFull));
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void ShortageAndGuestPopupsEndInTheCallback()
	{
		Start();
		try
		{
			// Note Skin Gold costs 9000 MAX: the shortage popup's charge button answers GoToCash.
			TPM.STATE result = TPM.STATE.None;
			int points = TDM.My.Point;
			TPM.Open(TDM.ItemTable.GetSimpleProductByItemId(90003), null, s => result = s);
			Press("TwoButtonGreen");
			Frames(() => result != TPM.STATE.None);
			Assert.Equal(TPM.STATE.GoToCash, result);
			Assert.Equal(points, TDM.My.Point);

			// A guest gets the guest popup before anything is set or bought (the callback is not taken).
			TPM.GuestLogin = true;
			TPM.Open(TDM.ItemTable.GetSimpleProductByItemId(7), null, null);
			Frames(() => CommonPopup.IsOpened && GameObject.Find("DefaultBoxText") != null);
			Assert.Equal(TPM.STR_EXCEPTION_GUESTLOGIN, GameObject.Find("DefaultBoxText").GetComponent<UILabel>().text);
			Press("OneButtonGray");
			Frames(() => TPM.State == TPM.STATE.None);
			Assert.False(TDM.DiscStock[7].IsHaved);
		}
		finally
		{
			TPM.Terminate();
			End();
		}
	}
}
