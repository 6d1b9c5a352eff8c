using UnityEngine;

public class Test : MonoBehaviour
{
    private WWW www;

	// Use this for initialization
	void Awake()
    {
	}

    void Start()
    {
        www = new WWW("http://cdn.example/resource/dev/phone/1/ios/song/raisemeup.m4v");
    }
	
	// Update is called once per frame
	void Update ()
    {
	    // Polls until the request finishes, logs its error (null on success), then releases it
	    // once.
	    if( www != null && www.isDone)
        {
            Debug.Log(www.error);
            www.Dispose();
            www = null;
        }
	}
}
