/*
 * Plays a fixed playlist of score files through a PTAudioPlayer and opens the next entry whenever
 * the current one ends or is closed. UUUpdate is not a Unity message, so it only runs when
 * something else calls it, and it only advances while the object is active and enabled. OpenPTData
 * reads the whole file from streaming assets and hands the bytes to the mobile score parser.
 */
using System.IO;
using UnityEngine;

using TORVOTEC;

public class PTAudioTest : MonoBehaviour
{
    private PTAudioPlayer ptaudio = new PTAudioPlayer();

    public int focus;
    public string[] discName = 
    {
        "angel",
        "angel",
        "rayof",
        "xeus",
        "angel",
    };

	// Use this for initialization
	void Start ()
    {
        
    }

    public void UUUpdate ()
    {
        if (gameObject.activeInHierarchy && enabled)
        {
            ptaudio.UpdateAudioProcessing();

            if (ptaudio.IsEnd || ptaudio.IsClosed)
            {
                Fire();
            }
        }
    }

    private void Fire()
    {
        if(ptaudio.IsOpened)
        {
            ptaudio.Close();
        }

        // focus is used, then incremented, and wraps only after the load: with five names, focus 4
        // loads the last entry and is reset to 0.
        ScoreLoadData4Mobile data = OpenPTData(discName[focus++]);
        ptaudio.Open(data);

        ptaudio.PlayAudio();

        if (discName.Length <= focus)
        {
            focus = 0;
        }
    }

    private ScoreLoadData4Mobile OpenPTData(string discName)
    {
        // The path is <streamingAssets>/pt/<name>/<name>_3_1.bytes; a missing file or a failed
        // open or read yields null.
        string ptPath = Application.streamingAssetsPath + "/pt/" + discName + '/' + discName + "_3_1.bytes";

        byte[] ptBytes = null;

        if (File.Exists(ptPath))
        {
            FileStream ptFileStream = null;
            try
            {
                ptFileStream = new FileStream(ptPath, FileMode.Open, FileAccess.Read);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.StackTrace);
                return null;
            }

            try
            {
                ptBytes = new byte[(int)ptFileStream.Length];
                ptFileStream.Read(ptBytes, 0, (int)ptFileStream.Length);
                ptFileStream.Close();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.StackTrace);
                return null;
            }
        }

        if (ptBytes != null)
        {
            ScoreLoadData4Mobile data = ScoreLoadDataBytesParser4Mobile.Parse(ptBytes, discName, 0, ptPath);
            return data;
        }

        return null;
    }
}
