using System.Collections.Generic;

/// <summary>
/// Undo history. Focus counts entries on the undo side; entries from Focus onward are what Redo
/// returns. A Limit of -1 means no limit.
/// </summary>
public sealed class Memento
{
	public class Capture
	{
		public Capture(params object[] datas) { this.Datas = datas; }
		
		public object[] Datas { get; private set; }
	}

	public Memento(int capacity)
	{
		Limit_ = -1;
		this.List = new System.Collections.Generic.FastArray<Capture>(capacity);
	}
	public Memento(int capacity, int limit)
	{
		Limit_ = limit;
		this.List = new System.Collections.Generic.FastArray<Capture>(capacity);
	}
	private int Limit_;
	public int Limit
	{
		get { return Limit_; }
		set
		{
			this.Limit_ = value;
			this.CheckLimit(0);
		}
	}
	public int Focus { get; private set; }
	public int Count { get { return this.List.Count; } }
	private System.Collections.Generic.FastArray<Capture> List;
	public void Push(params object[] datas)
	{
		Reset();
		CheckLimit(1);
		++Focus;
		List.Add(new Capture(datas));
	}
	private void CheckLimit(int addCount)
	{
		// Drops the oldest entries so Count plus addCount fits Limit, moving Focus back by the
		// same amount, but not below zero. E.g. Limit 5, Count 5, Push: one entry removed, Focus 5 to 4, then the push
		// makes it 5.
		int c = this.Count + addCount;
		if (this.Limit == -1) return;
		if (c <= this.Limit) return;
		int r = c - this.Limit;
		this.Focus = System.Math.Max(0, this.Focus - r);
		this.List.RemoveRange(0, r);
	}
	public Capture Redo()
	{
		if (this.Count == this.Focus) return null;
		return this.List[this.Focus++];
	}
	public Capture Undo(bool remove)
	{
		// Moves Focus back and returns the entry just before it; null when nothing is left to
		// undo.
		if (this.Focus == 0) return null;
		Capture data = this.List[--this.Focus];
		if (remove) Reset();
		return data;
	}
	public Capture At(int idx)
	{
		return this.List[idx];
	}
	public Capture Last { get { if (this.Count == 0) return null; return this.List[this.Count - 1]; } }
	public void Clear()
	{
		this.List.Clear();
		this.Focus = 0;
	}
	public void Reset()
	{
		this.List.RemoveRange(this.Focus, -1);
	}
}
