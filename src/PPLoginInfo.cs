/*!
 @class      PPLoginInfo
 @brief      プラットフォームログイン情報

 @date        11/09/20
*/

public class PPLoginInfo : LoginInfo
{
    /// <summary>
    /// No platform-specific work, so opening and closing always succeed.
    /// </summary>
    protected override bool OnOpen()
    {
        return true;
    }

    protected override bool OnClose()
    {
        return true;
    }
}
