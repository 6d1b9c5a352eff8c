/*
 * Four integer fields, djLevel, mode, stageNo and songId, that Clear resets to zero.
 */
using UnityEngine;

public class UserData{
	public int		djLevel;
	public int		mode;
	public int		stageNo;
	public int		songId;

	public UserData(){
		
	}

	public void		Clear(){
		djLevel	= 0;
		mode		= 0;
		stageNo	= 0;
		songId	= 0;
	}
}
