/*
 * Holds the main panel and the fading texture that EntryScene uses.
 */
using UnityEngine;

public class EntrySceneConfig : SceneUnityConfig
{
	public UIPanel MainPanel;
	public UITexture BITexture;
}
