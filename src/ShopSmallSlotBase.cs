/*
 * Collects the four ShopSmallSlot children named i0 to i3 into Slots on awake, so Slots[n] is
 * child "in".
 */
using UnityEngine;


public class ShopSmallSlotBase : MonoBehaviour
{

	public ShopSmallSlot[] Slots { get; protected set; }


	void Awake()
	{
		var t = transform;

		Slots = new ShopSmallSlot[ 4 ];
		Slots[0] = t.FindChild("i0").GetComponent<ShopSmallSlot>();
		Slots[1] = t.FindChild("i1").GetComponent<ShopSmallSlot>();
		Slots[2] = t.FindChild("i2").GetComponent<ShopSmallSlot>();
		Slots[3] = t.FindChild("i3").GetComponent<ShopSmallSlot>();
		
	}

	
}
