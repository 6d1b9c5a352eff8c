/*
 * Holds the current player's login, while the name, level and profile photo are read live from the
 * game and SNS systems at index 0.
 */
using UnityEngine;

public class DJInfo : System.IDisposable {
	#region property
	public LoginInfo Login { get; protected set; }
	
	public string Name {
		get {
			return CGameSystem.ToStr(CSNSSystem.GetNickName(0));
		}
	}
	
	public int Level {
		get {
			return CGameSystem.GetLV();
		}
	}
	
	public string ProfilePhotoUrl {
		get {
			return CGameSystem.ToStr(CSNSSystem.GetUserImgUrl(0));
		}
	}
	#endregion
	
	#region field
	private bool isDispose = false;
	#endregion
	
	#region operations
	public void Open(LoginInfo login, string profileUrl) {
		Login = login;
	}
	public void Close() {
		if (null == Login) {
			return;
		}
		
		Login = null;
	}

	public void Dispose() {
		// The flag makes Dispose run only once, whether it is called directly or from the
		// finalizer.
		if (isDispose) return; isDispose = true;

		Close();
		System.GC.SuppressFinalize(this);
	}
	
	~DJInfo() {
		if (!isDispose) Dispose();
	}
	#endregion
}
