/*!
 @class      LoginInfo
 @brief      ログイン情報
 @date        11/09/20
*/
using System;

public abstract class LoginInfo : IDisposable
{
    //------------------------------------------------------------
    /*!

     @brief      ログイン開始
     @attention  OnOpenをサブクラスで定義する
    */
    //------------------------------------------------------------
    public bool Open(int gsuid, int stid, object sData)
    {
        // The values are stored before OnOpen so the subclass can read them while logging in.
        SnsTypeId = stid;
        SnsData = sData;
        GameServerUserId = gsuid;

        if (!OnOpen())
        {
            // On failure every value returns to the constructor's defaults, so IsOpened and
            // IsMember report false.
            SnsTypeId = -1;
            SnsData = null;
            GameServerUserId = -1;
            return false;
        }

        return true;
    }

    //------------------------------------------------------------
    /*!

     @brief      ログイン終了
     @attention  OnCloseをサブクラスで定義する

    */
    //------------------------------------------------------------
    public bool Close()
    {
        // If OnClose fails, the login values stay as they were and the object still reports as
        // opened.
        if (!OnClose())
        {
            return false;
        }

        SnsTypeId = -1;
        SnsData = null;
        GameServerUserId = -1;

        return true;
    }

    //------------------------------------------------------------
    /*!

     @brief      ログイン開始
     @attention  サブクラスのログイン処理
     @attention  失敗失敗時return false
    */
    //------------------------------------------------------------
    protected abstract bool OnOpen();

    //------------------------------------------------------------
    /*!

     @brief      ログイン終了
     @attention  サブクラスのログアウト処理
     @attention  失敗時にfalseを返す
    */
    //------------------------------------------------------------
    protected abstract bool OnClose();

    //============================================================
    private bool isDispose = false;

    
    /// <summary>
    /// -1 and null are the not-logged-in markers that IsOpened and IsMember test.
    /// </summary>
    public LoginInfo()
    {
        SnsTypeId = -1;
        SnsData = null;
        GameServerUserId = -1;
    }
    
    //------------------------------------------------------------
    ~LoginInfo()
    {
        //未開放ならdispose
        if (!isDispose)
        {
            Dispose();
        }
    }

    //------------------------------------------------------------
    /*!

     @brief      リソース解放
     @attention  終了処理必須プロパティはここで解放。abstractなOnCloseを呼び出す
    */
    //------------------------------------------------------------
    public void Dispose()
    {
        //解放済み？
        if (isDispose)
        {
            return;
        }

        //runtimeおばけ回避
        isDispose = true;

        // The flag is set before Close, so a second Dispose returns at once; it stays set even
        // when Close returns false, because that result is ignored.
        Close();

        // Dispose has already run Close, so the finalizer is suppressed and never repeats it.
        GC.SuppressFinalize(this);
    }

    //============================================================

    public int SnsTypeId { get; protected set; }
    public object SnsData { get; protected set; }
    public int GameServerUserId { get; protected set; }

    /// <summary>
    /// Opened depends only on SnsTypeId not being -1; a successful Open with stid -1 still reads as
    /// not opened.
    /// </summary>
    public bool IsOpened
    {
        get { return SnsTypeId != -1; }
    }

    /// <summary>
    /// Membership depends only on GameServerUserId, independent of IsOpened.
    /// </summary>
    public bool IsMember
    {
        get { return GameServerUserId != -1; }
    }

    public bool IsNonMember
    {
        get { return !IsMember; }
    }

}
