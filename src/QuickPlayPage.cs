/*
 * Collects the song tiles under this object. Each child that has children is named by its 1-based
 * position. Its first child's MiniEyecatch, and the LockedSong on DataRoot's child named Locked,
 * fill both arrays at that index.
 */
using UnityEngine;

public class QuickPlayPage : MonoBehaviour
{
	public MiniEyecatch[]  MiniEyecatches { get; protected set; }
	public LockedSong[] Locked { get; protected set; }
	
	private void Awake()
	{
		var tr = transform;
		var n  = tr.childCount;
		// The arrays have one fewer slot than there are children, so one child is expected to have
		// no children of its own.
		this.MiniEyecatches = new MiniEyecatch[n-1];
		this.Locked = new LockedSong[n - 1];

		for( var i = 0; i < n; ++i )
		{
			var  ncel = tr.GetChild( i );
			if( ncel.childCount == 0 ) { continue; }

			// A child named 3 fills index 2; a name that is not a number makes int.Parse throw.
			var  index = int.Parse( ncel.name ) - 1;
			this.MiniEyecatches[index] = ncel.GetChild( 0 ).GetComponent<MiniEyecatch>();
			this.Locked[index] = this.MiniEyecatches[index].DataRoot.transform.FindChild("Locked").GetComponent<LockedSong>();
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
