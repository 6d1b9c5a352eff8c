using System;
using UnityEngine;
using Procurios.Public;

public sealed partial class TPM
{
    public delegate void OnResultCallback(STATE state);

    #region delegate & field
    /// <summary>
    /// State of the single shop flow. Every state above None counts as open. The exception states
    /// are negative, so IsOpened reports false while one of them is set, and Update skips them.
    /// </summary>
    public enum STATE
    {
        None = 0,

        Question,
        NetworkProcess,
        NetworkProcess_Package,
        NetworkProcess_Unlock,
        Succeed,

        DownloadProcess,
        DownloadSucceed,
        DownloadCancel,

        Complete,

        GoToCash,

        Exception_Cash = -1,
        Exception_Network = -2,
        Exception_Storage = -3,
        Exception_Duplicate = -4,
        Exception_Unknown = -5,
        Exception_Guestlogin = -6,
        Exception_Purchased = -7,
    }
    #endregion delegate & field

    /// <summary>
    /// Only one flow runs at a time. Close hands this callback the final state and then drops it.
    /// </summary>
    private static OnResultCallback Callback;

    /// <summary>
    /// When set, Open shows the guest-login popup instead of starting a purchase.
    /// </summary>
    public static bool GuestLogin; //!< Flag 게스트 로그인 체크

    /// <summary>
    /// Filled once by BuildStrings from the string table. The FORMAT entries are composite format
    /// strings for AppendFormat.
    /// </summary>
    public static string STR_QUESTION_ITEM_FORMAT;  //!< 상점 "DJ옷과 아이템" 관련 구매확인 포맷
    public static string STR_QUESTION_UNLOCK_FORMAT;  //!< 상점 "을 지르기 위한 조건" 관련 구매확인 포맷
    public static string STR_QUESTION_DOWNLOAD_FORMAT;  //!< 상점 "음악" 관련 구매확인 포맷
    public static string STR_QUESTION_UPGRADE_FORMAT;   //!< 상점 "강화파츠" 관련 구매확인 포맷
    public static string STR_QUESTION_PACK_DPLICATE_FORMAT;  //!< 상점 "음악" 관련 구매확인 포맷 패키지 구매 팝업
    public static string STR_BTN_ITEM_BUY;      //!< 상점 "DJ옷과 아이템 및 강화파츠" 관련 구매확인 버튼 (구매하기)
    public static string STR_BTN_UNLOCK_PRICE_FORMAT;   //!< 상점 "을 지르기 위한 조건" 관련 구매확인 버튼 (UNLOCK)
    public static string STR_BTN_POINT_YES;     //!< 마일 관련 구매확인 버튼
    public static string STR_BTN_POINT_NO;      //!< 마일 관련 구매확인 버튼
    public static string STR_BTN_OK;    //!< 구매 실패또는 성공
    public static string STR_BTN_CANCEL;    //!< 구매 취소
    public static string STR_BTN_CLOSE;     //!< 구매 종료
    public static string STR_BTN_RETRY;     //!< 구매 재시도
    public static string STR_BTN_CHARGE;    //!< 충전 하기
    public static string STR_SUCCEED_ITEM;      //!< 상점 "DJ옷과 아이템" 관련 구매 성공 메시지
    public static string STR_SUCCEED_UNLOCK;    //!< 상점 "을 지르기 위한 조건" 관련 구매 성공 메시지
    public static string STR_SUCCEED_DOWNLOAD;  //!< 상점 "음악" 관련 구매 성공 메시지
    public static string STR_SUCCEED_UPGRADE;   //!< 상점 "강화파츠" 관련 구매 성공 메시지
    public static string STR_DOWNLOAD_PROCESS;  //!< 상점 "음악" 관련 다운로드 제목
    /// <summary>
    /// Placeholders are filled in this order: type label, percent, current index, total count.
    /// </summary>
    public static string STR_DOWNLOAD_DETAIL_FORMAT;    //!< 상점 "음악" 관련 다운로드 세부 정보
    public static string STR_DOWNLOAD_SUCCEED;  //!< 상점 "음악" 관련 다운로드 성공
    public static string STR_DOWNLOAD_CANCEL;   //!< 상점 "음악" 관련 다운로드 취소
    public static string STR_DOWNLOAD_RETRY_SINGLE; //!< 상점 "음악" 관련 다운로드 스토리지 존재 했을때 메시지 단일
    public static string STR_DOWNLOAD_RETRY_PACK;   //!< 상점 "음악" 관련 다운로드 스토리지 존재 했을때 메시지 팩
    public static string STR_DOWNLOAD_FPK;    //!< 상점 "음악" 관련 다운로드 fpk
    public static string STR_DOWNLOAD_VIDIO;    //!< 상점 "음악" 관련 다운로드 video
    public static string STR_DOWNLOAD_EYECATCH;    //!< 상점 "음악" 관련 다운로드 eyecatch
    public static string STR_EXCEPTION_CASH_FORMAT; //!< 포인트 충전 예외시
    public static string STR_EXCEPTION_NETWORK; //!< 네트워크 연결예외시
    /// <summary>
    /// Filled with a text like "60 MB" built from the downloader's byte need.
    /// </summary>
    public static string STR_EXCEPTION_STORAGE_FORMAT;  //!< 디바이스의 Storage 부족시
    public static string STR_EXCEPTION_DUPLICATE; //!< STATUS_BAR_SKIN 중복 방지
    public static string STR_EXCEPTION_UNKNOWN; //!< 알수 없는 에러
    public static string STR_EXCEPTION_GUESTLOGIN;  //!< Guestservice 때문
    public static string STR_EXCEPTION_PURCHASED; //!< 중복구매 방지.

    /// <summary>
    /// True for any non-negative state except None. Exception states fall below None, so they count
    /// as closed.
    /// </summary>
    public static bool IsOpened { get { return STATE.None < State; } }
    /// <summary>
    /// Product and Item are kept after Close and are cleared only by Terminate or
    /// OpenCustomDownloadProcess.
    /// </summary>
    public static ProductInfo Product { get; private set; }
    public static ItemInfo Item { get; private set; }
    public static object ExtraParam { get; private set; }
    public static STATE State { get; private set; }
    /// <summary>
    /// Computed once per Open by CheckPurchased and reset to false by Close.
    /// </summary>
    public static bool IsPurchased { get; private set; }

    /// <summary>
    /// Loads strings only while the first one is still empty, so later calls do nothing. A table
    /// that returns empty for that entry would cause a reload on every call.
    /// </summary>
    private static void BuildStrings()
    {
        if (String.IsNullOrEmpty(STR_QUESTION_ITEM_FORMAT))
        {
            //! TITLE
            STR_QUESTION_ITEM_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_001_BUYITEM];
            STR_QUESTION_UNLOCK_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_009_UNLOCK_MESSAGE];
            STR_QUESTION_DOWNLOAD_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_007_DOWNLOAD_RETRY];
            STR_QUESTION_UPGRADE_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_011_UPGRADE_ITEM];
            STR_QUESTION_PACK_DPLICATE_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_019_BUYITEM_DUPLICATE];

            //! BUTTON
            STR_BTN_ITEM_BUY = StringTable.Inst[StringTable.ID.COMMON_MB_009_BUY];
            STR_BTN_UNLOCK_PRICE_FORMAT = StringTable.Inst[StringTable.ID.COMMON_MB_010_UNLOCK];
            STR_BTN_POINT_YES = StringTable.Inst[StringTable.ID.COMMON_MB_003_YES];
            STR_BTN_POINT_NO = StringTable.Inst[StringTable.ID.COMMON_MB_004_NO];
            STR_BTN_OK = StringTable.Inst[StringTable.ID.COMMON_MB_001_OK];
            STR_BTN_CANCEL = StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL];
            STR_BTN_CLOSE = StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE];
            STR_BTN_RETRY = StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY];
            STR_BTN_CHARGE = StringTable.Inst[StringTable.ID.COMMON_MB_016_CHARGE];

            STR_SUCCEED_ITEM = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_002_PURCHASE];
            STR_SUCCEED_UNLOCK = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_010_UNLOCK_ITEM];
            STR_SUCCEED_DOWNLOAD = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_003_PURCHASE_DOWNLOAD];
            STR_SUCCEED_UPGRADE = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_012_UPGRADE_COMPLETE];
            STR_DOWNLOAD_PROCESS = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_004_DOWNLOAD];
            STR_DOWNLOAD_DETAIL_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_005_DOWNLOAD_LIST];
            STR_DOWNLOAD_SUCCEED = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_006_DOWNLOAD_COMPLETE];
            STR_DOWNLOAD_CANCEL = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_008_DOWNLOAD_CANCEL];
            STR_DOWNLOAD_RETRY_SINGLE = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_017_DOWNLOADED_RETRY_SINGLE];
            STR_DOWNLOAD_RETRY_PACK = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_018_DOWNLOADED_RETRY_PACK];
            STR_DOWNLOAD_FPK = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_013_DOWNLOAD_FPK];
            STR_DOWNLOAD_VIDIO = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_014_DOWNLOAD_VIDIO];
            STR_DOWNLOAD_EYECATCH = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_015_DOWNLOAD_EYECATCH];

            //! EXCEPTION
            STR_EXCEPTION_CASH_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_001_POINT];
            STR_EXCEPTION_NETWORK = StringTable.Inst[StringTable.ID.NETWORK_FAILED_001];
            STR_EXCEPTION_STORAGE_FORMAT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_003_DOWNLOAD_STORAGE];
            STR_EXCEPTION_DUPLICATE = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_002_DUPLICATE];
            STR_EXCEPTION_UNKNOWN = StringTable.Inst[StringTable.ID.NETWORK_FAILED_004_DEBUG];
            STR_EXCEPTION_GUESTLOGIN = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_004_GUESTLOGIN];
            STR_EXCEPTION_PURCHASED = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_005_PURCHASED];
        }
    }
}
