/*
 * Holds the player's option settings and keeps them in a key/value cache file. Open fills in
 * defaults, remembers the path and overlays whatever LoadCache reads. SaveCache writes every
 * persisted field back, and Close disposes the loaded config.
 */
using System;
using UnityEngine;

public class OptionData
{
    public enum LANGUAGE
    {
        None = -1,

        Korean,
        English,

        MaxNum,
    }
    /// <summary>
    /// Display names in LANGUAGE order, so index by (int)Language.
    /// </summary>
    public static readonly string[] STR_LANGUAGE_TABLE = new string[]
    {
        "한국어",
        "ENGLISH",
    };

    public bool Vibration;
    public bool Speaker;
    public bool KakaoFeed;
    public bool KakaoMsg;
    public bool Kakao3za;
    public bool Video;
    public bool KeySound;
    public bool GameSignout;
    public int Calibration;

    public LANGUAGE Language;
    public string Pmng;

    public string CacheFilePath { get; private set; }
    public LocalConfig Config { get; private set; }

    public void SetDefault()
    {
        Vibration = true;
        Speaker = true;
        KakaoFeed = true;
        KakaoMsg = true;
        Kakao3za = true;
        Video = true;
        KeySound = true;
        GameSignout = true;
        Calibration = 0;

        Language = LANGUAGE.Korean;
        Pmng = "user@studio.example";
    }

    public OptionData()
    {
    }
    
    public void Open(string cacheFilePath)
    {
        SetDefault();

        CacheFilePath = cacheFilePath;
        LoadCache();
    }

    /// <summary>
    /// After Close, SaveCache starts from an empty config.
    /// </summary>
    public void Close()
    {
        if (Config != null)
        {
            Config.Dispose();
            Config = null;
        }
    }

    /// <summary>
    /// Each key falls back to the current value, so missing keys keep the defaults set by Open. A
    /// value that fails to parse deletes the file and logs the error; fields read before it keep
    /// their loaded values, and later ones keep their defaults. GameSignout has no key and keeps
    /// its default.
    /// </summary>
    public void LoadCache()
    {
        Config = LocalConfig.Load(CacheFilePath);

        try
        {
            Language = (LANGUAGE)int.Parse(Config.GetDataSafe("_lan", ((int)Language).ToString()));
            Pmng = Config.GetDataSafe("_pmng", Pmng);
            Vibration = 1 == int.Parse(Config.GetDataSafe("_vib", Vibration ? "1" : "0"));
            // Forced off on devices without vibration, whatever was stored.
            if (!SystemInfo.supportsVibration)
                Vibration = false;

            Speaker = 1 == int.Parse(Config.GetDataSafe("_spk", Speaker ? "1" : "0"));
            KakaoFeed = 1 == int.Parse(Config.GetDataSafe("_kf", KakaoFeed ? "1" : "0"));
            KakaoMsg = 1 == int.Parse(Config.GetDataSafe("_km", KakaoMsg ? "1" : "0"));
            Kakao3za = 1 == int.Parse(Config.GetDataSafe("_k3", Kakao3za ? "1" : "0"));
            Video = 1 == int.Parse(Config.GetDataSafe("_vdo", Video ? "1" : "0"));
            KeySound = 1 == int.Parse(Config.GetDataSafe("_keysnd", KeySound ? "1" : "0"));

            Calibration = int.Parse(Config.GetDataSafe("_cali", "0"));
        }
        catch (System.Exception ex)
        {
            LocalStorage.Delete(CacheFilePath);
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Clears and rewrites all ten keys, so the file holds exactly these values.
    /// </summary>
    public void SaveCache()
    {
        if (Config == null)
            Config = LocalConfig.LoadEmpty();
        else
            Config.Clear();

        Config.SetData("_spk", Speaker ? "1" : "0");
        Config.SetData("_vib", Vibration ? "1" : "0");
        Config.SetData("_lan", ((int)Language).ToString());
        Config.SetData("_pmng", Pmng);
        Config.SetData("_kf", KakaoFeed ? "1" : "0");
        Config.SetData("_km", KakaoMsg ? "1" : "0");
        Config.SetData("_k3", Kakao3za ? "1" : "0");
        Config.SetData("_vdo", Video ? "1" : "0");
        Config.SetData("_keysnd", KeySound ? "1" : "0");
        Config.SetData("_cali", Calibration.ToString());

        LocalConfig.Save(CacheFilePath, Config);
    }

}
