/*
 * Sets up a UIDraggableCircularPanel with itemCount items and scrolls it by 10 units per frame
 * while prev or next is held. The held flags are set only through the public OnPress and OnRelease
 * methods.
 */
using UnityEngine;

public class TestCList : MonoBehaviour
{
    public GameObject prev;
    public GameObject next;

    public UIDraggableCircularPanel cp;

    public int itemCount = 2;

	// Use this for initialization
	void Start ()
    {
        cp.SetItemCount(itemCount, 0, true);
	}
	
	// Update is called once per frame
	void Update ()
    {
        // If both flags are set, prev wins; the step is applied per frame, so scroll speed follows
        // the frame rate.
        if( prevPress)
        {
            cp.SetScroll(cp.CurrentScrollPosition - 10, false);
        }
        else if ( nextPress)
        {
            cp.SetScroll(cp.CurrentScrollPosition + 10, false);
        } 
	}

    bool prevPress = false;
    bool nextPress = false;
    public void OnPress( GameObject go)
    {
        if (prev == go )
        {
            prevPress = true;
        }
        else if ( next == go)
        {
            nextPress = true;
        }
    }

    public void OnRelease(GameObject go)
    {
        if (prev == go)
        {
            prevPress = false;
        }
        else if (next == go)
        {
            nextPress = false;
        }
    }
}
