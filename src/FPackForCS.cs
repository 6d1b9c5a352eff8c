using System.Runtime.InteropServices;

public class FPackForCS
{
	/// <summary>
	/// Layout must match the native struct returned by value from fpack_uri_parse; the field order
	/// is significant.
	/// </summary>
	public struct FPACK_URI_PARSE_INFO
    {
		public int ret;
		public int id;
		public int subPathStart;
		public int index;
	}

    /// <summary>
    /// Native calls return negative codes on failure, so callers test 0 &gt; ret rather than
    /// comparing with FPACK_OK.
    /// </summary>
    public const int FPACK_OK                                       =       0;
    public const int FPACK_INVALID_ID                               =      -1;
    public const int FPACK_FINISHED                                 =      -2;

    // API_INIT の返り値
    public const int FPACK_ERR_INIT_ALREADY                         =  -10001;
    public const int FPACK_ERR_INIT_BAD_PARAM                       =  -10002;
    public const int FPACK_ERR_INIT_INVALID                         =  -10003;

    // API_OPEN の返り値
    public const int FPACK_ERR_OPEN_INVALID                         =  -20001;
    public const int FPACK_ERR_OPEN_NOTFOUND                        =  -20002;
    public const int FPACK_ERR_OPEN_BADFILE                         =  -20003;
    public const int FPACK_ERR_OPEN_FULL                            =  -20004;
    public const int FPACK_ERR_OPEN_PWERR                           =  -20005;
    public const int FPACK_ERR_OPEN_DECOMPRESSERR                   =  -20006;
    public const int FPACK_ERR_OPEN_BAD_LOCATION                    =  -20007;
    public const int FPACK_ERR_OPEN_MISMATCH_VERSION                =  -20008;
    public const int FPACK_ERR_OPEN_INTERNAL_ALREADY_EXIST          =  -20009;

    // fpack:/// のパース結果
    public const int FPACK_ERR_URI_NOT_FPK_PROTOCAL                 =  -30001;

    // インデックスアクセス
    public const int FPACK_ERR_INDEX_INVALID                        =  -40001;
    public const int FPACK_ERR_INDEX_EMPTY                          =  -40002;
    public const int FPACK_ERR_INDEX_RAW_IS_EMPTY                   =  -40003;
    public const int FPACK_ERR_INDEX_RAW_IS_ALREADY_EXIST           =  -40004;
    public const int FPACK_ERR_INDEX_BYTES_IS_EMPTY                 =  -40005;
    public const int FPACK_ERR_INDEX_BYTES_IS_ALREADY_EXIST         =  -40006;

    // 入力I/Fの返り値
    public const int FPACK_ERR_IO_NOTFOUND                          =  -50001;
    public const int FPACK_ERR_IO_FULL                              =  -50002;
    public const int FPACK_ERR_IO_INVALID_HANDLE                    =  -50003;
    public const int FPACK_ERR_IO_BAD_ARG                           =  -50004;
    public const int FPACK_ERR_IO_BAD_INDEX                         =  -50005;
    public const int FPACK_ERR_IO_BAD_FILE                          =  -50006;
    public const int FPACK_ERR_IO_FAILED                            =  -50007;
    public const int FPACK_ERR_IO_INVALID_TYPE                      =  -50008;
    public const int FPACK_ERR_IO_FUNC_IS_NULL                      =  -50009;

    // 解凍処理関数ポインタの返り値
    public const int FPACK_ERR_IMPL_NOTFOUND                        =  -60001;
    public const int FPACK_ERR_IMPL_IS_NULL                         =  -60002;
    public const int FPACK_ERR_IMPL_INVALID_TYPE                    =  -60003;
    public const int FPACK_ERR_IMPL_FUNC_IS_NULL                    =  -60004;

    // 特殊な返り値
    public const int FPACK_ERR_SPECIAL_BIND_FAILED                  =  -90001;


    // 標準入出力の種類
    public const int FPACK_IO_TYPE_NONE                             =  0;           // デフォルト未確定
    public const int FPACK_IO_TYPE_FOPEN                            =  1;           // 標準ライブラリ リードオンリー c-api fopen
    public const int FPACK_IO_TYPE_RESERVED_02                      =  2;           // 予約
    public const int FPACK_IO_TYPE_RESERVED_03                      =  3;           // 予約
    public const int FPACK_IO_TYPE_MAXNUM                           =  4;           // 予約分を含む

    // 標準処理の種類
    public const int FPACK_IMPL_TYPE_NONE                           =  0;           // デフォルト未確定
    public const int FPACK_IMPL_TYPE_RAW                            =  1;           // 無圧縮
    public const int FPACK_IMPL_TYPE_RESERVED_02                    =  2;           // 予約
    public const int FPACK_IMPL_TYPE_RESERVED_03                    =  3;           // 予約
    public const int FPACK_IMPL_TYPE_MAXNUM                         =  4;           // 予約分を含む

    /// <summary>
    /// The same name resolves per platform to fpack.dll or libfpack.so.
    /// </summary>
    private const string PluginName = "fpack";                                      // ライブラリ名 ( fpack → fpack.dll | libfpack.so )

    // fpack://xxx を示す際の、固定接頭文字の開始位置
    public const int FPACK_URI_HOST_START                           = 6;

    //////////////////////////////////////////////////////////////////////////////////////////
    // アルゴリズム呼び出しAPI
    //////////////////////////////////////////////////////////////////////////////////////////
    // 初期化済みフラグの取得
    // bool fpack_is_init();
    [DllImport(PluginName, EntryPoint = "fpack_is_init")]
        public static extern bool fpack_is_init();

    // 初期化
    // int fpack_initialize( uint poolMax );
    [DllImport(PluginName, EntryPoint = "fpack_initialize")]
        public static extern int fpack_initialize(uint poolMax);

    // 終了
    // void fpack_terminate();
    [DllImport(PluginName, EntryPoint = "fpack_terminate")]
        public static extern void fpack_terminate();

    // オープン状態の取得
    // bool fpack_is_opened( int id );
    [DllImport(PluginName, EntryPoint = "fpack_is_opened")]
        public static extern bool fpack_is_opened(int id);

    // パックのオープン
    // int fpack_open( int locLen, string location, FP_IO_TYPE ioType,
    //              void* extraIoOption, void* extraImplOption );
    [DllImport(PluginName, EntryPoint = "fpack_open")]
        public static extern int fpack_open(int locLen, string location, int ioType, System.IntPtr extraIoOption, System.IntPtr extraImplOption);

    // パックのクローズ
    // int fpack_close( int id );
    [DllImport(PluginName, EntryPoint = "fpack_close")]
        public static extern int fpack_close(int id);
    // int fpack_close_all();
    [DllImport(PluginName, EntryPoint = "fpack_close_all")]
        public static extern int fpack_close_all();

    // プール数を取得
    // int fpack_get_pool_count();
    [DllImport(PluginName, EntryPoint = "fpack_get_pool_count")]
        public static extern int fpack_get_pool_count();

    // オープン数を取得
    // int fpack_get_open_count();
    [DllImport(PluginName, EntryPoint = "fpack_get_open_count")]
        public static extern int fpack_get_open_count();

    // fpack://xxx/idx/yyy/zzz 文字列を解析する。
    // FPACK_URI_PARSE_INFO fpack_uri_parse( int uriLen, string uri, bool checkIndex );
    [DllImport(PluginName, EntryPoint = "fpack_uri_parse")]
        public static extern FPACK_URI_PARSE_INFO fpack_uri_parse(int uriLen, string uri, bool checkIndex);

    // FP_LOCATION文字列を返す。
    // string fpack_get_location( int id );
    [DllImport(PluginName, EntryPoint = "fpack_get_location")]
        public static extern System.IntPtr fpack_get_location(int id);

    // パック内の全ファイルサイズの総和を取得
    // int fpack_get_size_of_file_all( int id );
    [DllImport(PluginName, EntryPoint = "fpack_get_size_of_file_all")]
        public static extern int fpack_get_size_of_file_all(int id);

    // パック内の解凍後の全データサイズの総和を取得
    // int fpack_get_size_of_bytes_all( int id );
    [DllImport(PluginName, EntryPoint = "fpack_get_size_of_bytes_all")]
        public static extern int fpack_get_size_of_bytes_all(int id);

    // 入力I/Fの種類の取得
    // int fpack_get_io_type( int id );
    [DllImport(PluginName, EntryPoint = "fpack_get_io_type")]
        public static extern int fpack_get_io_type(int id);

    // 解凍処理の種類の取得
    // int fpack_get_impl_type( int id );
    [DllImport(PluginName, EntryPoint = "fpack_get_impl_type")]
        public static extern int fpack_get_impl_type(int id);

    // インデックス数を取得
    // int fpack_get_index_count( int id );
    [DllImport(PluginName, EntryPoint = "fpack_get_index_count")]
        public static extern int fpack_get_index_count(int id);


    //////////////////////////////////////////////////////////////////////////////////////////
    // パック アクセス API
    //////////////////////////////////////////////////////////////////////////////////////////

    // サブパスの指定したインデックスを検索する
    // int fpack_search_index( int id, int subPathLen, string subPath );
    [DllImport (PluginName, EntryPoint = "fpack_search_index")]
        public static extern int fpack_search_index (int id, int subPathLen, string subPath);

    // インデックスの有効判定
    // int fpack_index_is_valid( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_is_valid")]
        public static extern int fpack_index_is_valid(int id, int index);

    // 解凍予定サイズ分を予約
    // int fpack_index_commit( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_commit")]
        public static extern int fpack_index_commit(int id, int index);

    // 解凍予定サイズを予約から削除
    // int fpack_index_decommit( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_decommit")]
        public static extern int fpack_index_decommit(int id, int index);

    // 解凍前データへ直接参照
    // IntPtr fpack_index_get_raw_data( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_get_raw_data")]
        public static extern System.IntPtr fpack_index_get_raw_data(int id, int index);

    // 解凍予定サイズのコミット済み判定
    // bool fpack_index_is_commits( int id, int index );
    [DllImport (PluginName, EntryPoint = "fpack_index_is_commits")]
        public static extern bool fpack_index_is_commits (int id, int index);

    // インデックスを展開(解凍)
    // int fpack_index_load( int id, int index );
    [DllImport (PluginName, EntryPoint = "fpack_index_load")]
        public static extern int fpack_index_load (int id, int index);

    // インデックスを廃棄(解凍)
    // int fpack_index_unload( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_unload")]
        public static extern int fpack_index_unload(int id, int index);

    // 解凍したデータへのポインタを取得
    // IntPtr fpack_index_get_bytes( int id, int index );
    [DllImport (PluginName, EntryPoint = "fpack_index_get_bytes")]
        public static extern System.IntPtr fpack_index_get_bytes (int id, int index);

    // 展開状態の判定
    // bool fpack_index_is_loaded( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_is_loaded")]
        public static extern bool fpack_index_is_loaded(int id, int index);

    // サブパス名を文字列で取得
    // IntPtr fpack_index_get_sub_path_simple( int id, int index );
    [DllImport (PluginName, EntryPoint = "fpack_index_get_sub_path_simple")]
        public static extern System.IntPtr fpack_index_get_sub_path_simple (int id, int index);

    // ファイルサイズの取得
    // int fpack_index_get_size_of_file( int id, int index );
    [DllImport(PluginName, EntryPoint = "fpack_index_get_size_of_file")]
        public static extern int fpack_index_get_size_of_file(int id, int index);

    // 解凍データサイズの取得
    // int fpack_index_get_size_of_bytes( int id, int index );
    [DllImport (PluginName, EntryPoint = "fpack_index_get_size_of_bytes")]
        public static extern int fpack_index_get_size_of_bytes (int id, int index);

    // 指定した範囲のインデックスをコミット
    // int FP_API_CALL fpack_commit_range( int id, int indexStart, int count );
    [DllImport(PluginName, EntryPoint = "fpack_commit_range")]
        public static extern int fpack_commit_range(int id, int indexStart, int count);

    // 指定した範囲のインデックスをデコミット
    // int FP_API_CALL fpack_decommit_range( int id, int indexStart, int count );
    [DllImport(PluginName, EntryPoint = "fpack_decommit_range")]
        public static extern int fpack_decommit_range(int id, int indexStart, int count);

    // 全インデックスをコミット
    // int FP_API_CALL fpack_commit_all( int id );
    [DllImport(PluginName, EntryPoint = "fpack_commit_all")]
        public static extern int fpack_commit_all(int id);

    // 全インデックスをデコミット
    // int FP_API_CALL fpack_decommit_all( int id );
    [DllImport(PluginName, EntryPoint = "fpack_decommit_all")]
        public static extern int fpack_decommit_all(int id);
        
    // 指定した範囲のインデックスを展開(解凍)
    // int FP_API_CALL fpack_load_range( int id, int indexStart, int count );
    [DllImport(PluginName, EntryPoint = "fpack_load_range")]
        public static extern int fpack_load_range(int id, int indexStart, int count);

    // 指定した範囲のインデックスを廃棄
    // int FP_API_CALL fpack_unload_range( int id, int indexStart, int count );
    [DllImport(PluginName, EntryPoint = "fpack_unload_range")]
        public static extern int fpack_unload_range(int id, int indexStart, int count);

    // 全インデックスを展開(解凍)
    // int FP_API_CALL fpack_load_all( int id );
    [DllImport(PluginName, EntryPoint = "fpack_load_all")]
        public static extern int fpack_load_all(int id);

    // 全インデックスを廃棄
    // int FP_API_CALL fpack_unload_all( int id );
    [DllImport(PluginName, EntryPoint = "fpack_unload_all")]
        public static extern int fpack_unload_all(int id);
 
    // このインデックスのコミット予定サイズを取得
    // int fpack_calc_commit_count( int id );
    [DllImport(PluginName, EntryPoint = "fpack_calc_commit_count")]
        public static extern int fpack_calc_commit_count(int id);

    // このインデックスの解凍後のデータサイズを取得
    // int fpack_calc_load_count( int id );
    [DllImport(PluginName, EntryPoint = "fpack_calc_load_count")]
        public static extern int fpack_calc_load_count(int id);

    public static bool IsFPKProtocol(string uri)
    {
        return 
            ((uri.Length >= FPACK_URI_HOST_START) &&
                ('f' == uri[0] || 'F' == uri[0]) && ('p' == uri[1] || 'P' == uri[1]) && ('k' == uri[2] || 'K' == uri[2]) && 
                (':' == uri[3] && '/' == uri[4]) && '/' == uri[5]);
    }

    /// <summary>
    /// Copies one entry out of a pack into managed memory. Commit and load states that this call
    /// created are undone afterwards; an entry that was already loaded is left loaded. Throws on
    /// any negative native code.
    /// </summary>
    public static byte[] LoadFromUri(string uri)
    {
        var info = fpack_uri_parse(uri.Length, uri, true);

        if (0 > info.ret)
        {
            throw new System.Exception("fpk bad uri = " + uri + ", errcode = " + info.ret);
        }

        // Despite the names, these flags mean "this call did it" and gate the cleanup below.
        bool isAlreadyCommited   = false;
        bool isAlreadyLoded      = false;

        if (!fpack_index_is_loaded(info.id, info.index))
        {
            if (!fpack_index_is_commits(info.id, info.index))
            {
                if (0 > (info.ret = fpack_index_commit(info.id, info.index)))
                {
                    throw new System.Exception("fpk commit error = " + uri + ", errcode = " + info.ret);
                }

                // Set only after a successful commit, so a failed load throws without decommit and
                // the commit stays reserved.
                isAlreadyCommited = true;
            }

            if (0 > (info.ret = fpack_index_load(info.id, info.index)))
            {
                throw new System.Exception("fpk load error = " + uri + ", errcode = " + info.ret);
            }

            isAlreadyLoded = true;
        }

        int sizeOfBytes = fpack_index_get_size_of_bytes(info.id, info.index);
        // The native bytes are copied before the unload so the returned array stays valid after
        // the native buffer is released.
        byte[] bytes = ToByte(fpack_index_get_bytes(info.id, info.index), sizeOfBytes);

        // Unload before decommit, the reverse of the setup order.
        if (isAlreadyLoded)
        {
            fpack_index_unload(info.id, info.index);
        }

        if (isAlreadyCommited)
        {
            fpack_index_decommit(info.id, info.index);
        }

        return bytes;
    }

    public static string ToStr(System.IntPtr p)
    {
        return Marshal.PtrToStringAnsi(p);
    }

    /// <summary>
    /// Maps a null pointer to an empty string, where ToStr returns null.
    /// </summary>
    public static string ToStrSafe(System.IntPtr p)
    {
        var ret = Marshal.PtrToStringAnsi(p);

        return (null != ret) ? ret : string.Empty;
    }

    /// <summary>
    /// Copies length bytes from native memory. The pointer must address at least length bytes; a
    /// negative length throws.
    /// </summary>
    public static byte[] ToByte(System.IntPtr p, int length)
    {
        var ret = new byte[length];

        System.Runtime.InteropServices.Marshal.Copy(p, ret, 0, length);

        return ret;
    }
}
