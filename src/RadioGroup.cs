/*
 * Keeps targets with select and deselect callbacks, plus the selected index, where -1 means none.
 * Select calls select on the new index and deselect on the previous one and on any target never
 * touched. With three targets, a first Select(1) deselects 0 and 2, and a later Select(2)
 * deselects only 1. Clear deselects the current target.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadioGroup
{
	public delegate void RadioFunction(int idx, int selectedIdx);
	
	public class Target
	{
		public RadioFunction select;
		public RadioFunction deselect;
		public bool init;
		
		public Target(RadioFunction sel, RadioFunction desel)
		{
			this.select = sel;
			this.deselect = desel;
		}
	}

	public System.Collections.Generic.FastArray<Target> Targets { get; protected set; }

	public int Current { get; protected set; }

	public RadioGroup()
	{
		Current = -1; //without initialization
		Targets = new System.Collections.Generic.FastArray<Target>(16);
	}
	
	public RadioGroup(Target[] targets, int firstIdx)
	{
		Current = -1; //without initialization
		Targets = new System.Collections.Generic.FastArray<Target>(targets.Length);
		Targets.AddRange(targets, 0, targets.Length);

		Select(firstIdx);
	}

	public void Clear()
	{
		Select(-1);
	}
	
	public void Select(int idx)
	{
		if (Targets == null)
			return;
		
		// -1 is let through so that Clear still deselects targets not yet initialized.
		if (idx == Current && idx != -1)
			return;
		
		for (int i = 0, iMax = Targets.Count; i < iMax; i++)
		{
			Target tgt = Targets[i];
			if (tgt == null)
				continue;
			
			if(i == idx)					// 새로이 선택된것 처리.
			{
				tgt.init = true;
				if (tgt.select != null)
					tgt.select(i, idx);
			}
			else if (i == Current || !tgt.init)		// 기존에 선택되어있는 것 or  첫 선택시.
			{
				tgt.init = true;
				if (tgt.deselect != null)
					tgt.deselect(i, idx);
			}
			
		}
		
		Current = idx; 
		
	}
}
