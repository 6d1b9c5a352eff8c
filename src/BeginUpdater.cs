/*
 * Drives several subsystems once per frame while the app is not paused and SceneManager is not
 * suspended.
 */
using UnityEngine;
using System;

public class BeginUpdater : MonoBehaviour {
	bool isPaused;

	void Start() {
	}

	void Update() {
		if (isPaused) { return; }

		if (false == SceneManager.IsSuspended) {
			try {
				TPM.Update();
				WWWImage.Update();
				UIDlcSprite.Update();
				GPUVForCS.Update(Time.deltaTime);
				LLAudio.Update(Time.deltaTime);
			} catch (Exception exception) {
				Debug.LogWarning(exception.StackTrace);
				Debug.LogException(exception);
			}
		}
	}

	void LateUpdate() {
		if (isPaused) { return; }
	}

	void OnApplicationPause(bool pause) {
		isPaused = pause;

		if (false == isPaused) {
		}
	}

	void OnApplicationQuit() {
	}
}
