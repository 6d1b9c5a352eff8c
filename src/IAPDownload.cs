/// <summary>
/// Groups static calls for opening and closing purchase downloads and their popups by product id;
/// each method returns without any action, and STATE has a single None value.
/// </summary>
public class IAPDownload
{
	public enum STATE
	{
		None,
	}
	//------------------------------------

	public static void Open(int productId)
	{
	}
	//----

	public static void Close()
	{
		;
	}
	//------------------------------------

	public static void OpenSucceedPopup()
	{
	}

	public static void OpenDownloadStartPopup()
	{
	}

	public static void OpenDownloadPopup(int[] productIdList)
	{
	}

	public static void OpenDownloadSucceedPopup()
	{
	}

	public static void OpenDownloadErrorPopup(int productId)
	{
	}
}
