using System;
using UnityEngine;

public class PostUpdater : MonoBehaviour {
    void Start() { }

    bool isPaused = false;
    void Update() {
        if (isPaused) {
            return;
        }

        try {
            BgmPlayer.Update();
#if UNITY_ANDROID
            SceneUnity.UpdateBackBtn();
#endif
            SceneManager.Run(SceneManager.RUN_T.Main);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    void LateUpdate() {
        if (isPaused) {
            return;
        }
        
        try {
            SceneManager.Run(SceneManager.RUN_T.Post);
        } catch (System.Exception e) {
            Debug.LogWarning(e.StackTrace);
            Debug.LogWarning(e);
        }
    }

    void OnApplicationPause(bool pause) {
        this.isPaused = pause;
    }
}
