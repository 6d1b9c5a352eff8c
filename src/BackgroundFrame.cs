/*
 * A frame that only fits itself to the screen root on Awake; its open, close and message hooks do
 * nothing more.
 */
using UnityEngine;

public class BackgroundFrame : FrameBase
{
	void Awake()
	{
		NGUIScreen.Inst.RepositionAndResize(transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
	}

	protected override void OnOpen()
	{
		if (IsOpened)
			return;
	}

	protected override void OnClose()
	{

	}
	public bool OnMessage(int what, object data)
	{
		return false;
	}
}
