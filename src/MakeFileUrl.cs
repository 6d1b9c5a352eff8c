/// <summary>
/// Turns a local file path into the file:// URL that WWW reads (NFLU roots, DlcLoader, WWWImage).
/// A trailing slash is kept, so sub-paths can be appended to the URL as to the path.
/// </summary>
public static class MakeFileUrl
{
	public static string Rebuild(string path)
	{
		return "file://" + path;
	}
}
