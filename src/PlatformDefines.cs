/// <summary>
/// Shared platform-level constants and enums: server environment, country, log level, payment
/// gateway, store banner kinds, screen orientation, search field and storage scope, plus string
/// keys and codes passed to the platform layer. Nothing here holds logic. All values are
/// compile-time constants, which are copied into calling code when it is compiled, so changing one
/// requires rebuilding every assembly that references it.
/// </summary>
public enum ApiServer
{
    DEV = 0,
    QA = 1,
    REAL = 2,
    REAL_GLOBAL = 3,
}

/// <summary>
/// The values are distinct bits, so kinds can be combined with OR. For example, Score | Sns gives
/// 5, and each bit can still be tested on its own; None (0) is the empty combination.
/// </summary>
internal static class BannerType
{
    public const int None = 0;
    public const int Score = 1;
    public const int Achievement = 2;
    public const int Sns = 4;
}

internal static class Constants
{
    public const int APPID = 1;
    public const string APPKEY = "test_app_key";
    public const string APPSECRET = "test_app_secret";
    public const bool APPADULT = false;
    public const string APPVERSION = "1.0";
    public const bool PMANGPLUS_LOGIN_REQUIRED = false;
    public const string PMANGPLUS_DEFAULT_EMAIL = "";
}

public enum Country
{
    KOR = 0,
    JPN = 1,
    CHN = 2,
    GLOBAL = 3,
}

public enum LogLevel
{
    DEBUG = 0,
    INFO = 1,
    WARN = 2,
    ERROR = 3,
}

public enum PG
{
    PAYGATE = 0,
    MOBILI = 1,
    MOP = 2,
    CHINAPAYMENT = 3,
    TSTORE = 4,
    GOOGLEPLAY = 5,
    OLLEHMARKET = 6,
    OZSTORE = 7,
}

internal static class PPPlatformCode
{
    public const string KAKAO = "KAKAO";
    public const string T_GAME_CENTER = "T_GAME_CENTER";
}

internal static class PP_ProductLifeType
{
    public const string CONSUMABLE = "CONSUMABLE";
    public const string SUBSCRIPTION = "SUBSCRIPTION";
    public const string NONCONSUMABLE = "NONCONSUMABLE";
}

public enum PopupBannerType
{
    NONE = 0,
    TSTORE = 1,
    GOOGLEPLAY = 2,
    OLLEHMARKET = 3,
    OZMARKET = 4,
}

internal static class ProductType
{
    public const string APP = "APP";
    public const string VCASH = "VCASH";
}

/// <summary>
/// Keys for a purchase's extra-info data. The three store app-id keys share one string, so any of
/// those names reads or writes the same entry.
/// </summary>
internal static class PurchaseExtraInfoConsts
{
    public const string REQUIRED_INVOLVE_PP_SERVER = "involve_server";
    public const string MOP_APP_ID = "mopAppId";
    public const string GOOGLE_OPTIONAL_PUBLIC_KEY = "public_key";
    public const string GOOGLE_OPTIONAL_SUBSCRIPTION_IDS = "subscription_ids";
    public const string TSTORE_APPLICATION_ID = "app_id";
    public const string OLLEH_APPLICATION_ID = "app_id";
    public const string OZ_APPLICTION_ID = "app_id";
}

/// <summary>
/// These are distinct bits like BannerType; all four combined give 15.
/// </summary>
internal static class SNS_TYPE
{
    public const int SNS_FACEBOOK = 1;
    public const int SNS_TWITTER = 2;
    public const int SNS_WEIBO = 4;
    public const int SNS_KAIXIN = 8;
}

public enum ScreenOrientationPP
{
    UNDEFINED = 0,
    PORTRAIT = 1,
    LANDSCAPE = 2,
}

public enum SearchField
{
    ALL = 0,
    EMAIL = 1,
    NICKNAME = 2,
}

public enum Storage_Type
{
    APP = 0,
    MEMBER = 1,
}

public enum TOASTBANNER_DISPLAY_STATE
{
    SHOW = 0,
    POSTPONE = 1,
}
