/*
 * Scene with no content: opening always succeeds, closing does nothing, and it handles no events.
 */
using UnityEngine;

public sealed class EmptyScene : Scene
{
	//-------------------------------------------------------
	public	EmptyScene() : base(GameDefine.ENUM_SCENE_EMPTY)															{}
			protected override bool OnOpen(object[] param)			{ return(true);					}
			protected override void OnClose()						{}
	public override bool OnEvent(int what)							{ return(false);				}
}
