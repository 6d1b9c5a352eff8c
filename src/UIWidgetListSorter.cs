/*
 * Stacks widgets under this transform in a row or column. Prepare gathers child UIWidgets whose
 * names start with Prefix and sorts them by name. Relocate places each one after the previous from
 * StartPosition, using its scaled size, and leaves the total in Length. SetText and SetTexts
 * destroy the current widgets and fill the list with prefab label clones instead. IsDynamic skips
 * gathering children.
 */
using UnityEngine;

public class UIWidgetListSorter : MonoBehaviour
{
	public string Prefix = string.Empty;

	public float StartPosition;
	public bool IsHorizontal;
	public bool IsInverse;

	public int Capacity = 0;
	public bool IsDynamic = false;

	public FastArray<UIWidget> Widgets { get; protected set; }
	public float Length { get; protected set; }
	public bool IsAwaked { get; protected set; }

	void Awake()
	{
		// The guard lets the public methods call Awake before Unity does without building the list
		// twice.
		if(IsAwaked) return;
		IsAwaked = true;

		// A capacity of zero or less falls back to 16.
		if(0 >= Capacity) Capacity = 16;
		Widgets = new FastArray<UIWidget>(Capacity);

		if(IsDynamic) return;
		Prepare();
		Relocate();
	}

	public void Prepare()
	{
		Widgets.Clear();
		var tr = transform;
		for (int i = 0, max = tr.childCount; i != max; ++i)
		{
			Transform child;
			if (null != (child = tr.GetChild(i)))
			{
				UIWidget widget;
				if(null != (widget = child.GetComponent<UIWidget>()))
				{
					// An empty Prefix accepts every child with a UIWidget. Otherwise the name must
					// start with Prefix.
					if(string.IsNullOrEmpty(Prefix) || child.name.IndexOf(Prefix) == 0) Widgets.Add(widget);
				}
			}
		}
		// This is a string sort, so "10" comes before "2". OnSetTexts zero-pads its names for that
		// reason.
		Widgets.Sort((x,y) =>{ return x.name.CompareTo(y.name); });
	}

	public void Relocate()
	{
		var tr = transform;
		var parentScale = NGUIExtend.LastNGUIScale(tr);

		Length = 0;
		// Three horizontal widgets 40, 60 and 50 wide, with StartPosition 0, land at x 0, 40 and
		// 100, leaving Length 150. Vertical stacks go downward unless IsInverse is set.
		for(int i = 0; i < Widgets.Count; ++i)
		{
			UIWidget widget = Widgets[i];

			if(null == widget) continue;

			Vector3 localPos = widget.cachedTransform.localPosition;
			if(IsHorizontal)
			{
				localPos.x = StartPosition + (IsInverse ? -Length : Length);

				var newSize = NGUIPosition.ConvertNGUIWorldPosToLocalPos(widget.transform.localToWorldMatrix * widget.relativeSize);
				float sizeX = newSize.x / parentScale.x;
				Length += sizeX;
			}
			else
			{
				localPos.y = StartPosition + (IsInverse ? Length : -Length);

				var newSize = NGUIPosition.ConvertNGUIWorldPosToLocalPos(widget.transform.localToWorldMatrix * widget.relativeSize);
				float sizeY = newSize.y / parentScale.y;
				Length += sizeY;
			}
			widget.cachedTransform.localPosition = localPos;
		}
	}

	public void SetText(string fullText, string token, Vector3 defaultPos, UILabel prefab)
	{
		if(false == IsAwaked) Awake();
		DeleteAll();

		// StringSplitOptions.None keeps empty pieces, so "a||b" split on "|" makes three labels,
		// one of them empty.
		var textList = fullText.Split(new string[] { token }, System.StringSplitOptions.None);

		OnSetTexts(textList, defaultPos, prefab);
	}

	public void SetTexts(string[] textList, Vector3 defaultPos, UILabel prefab)
	{
		if (false == IsAwaked) Awake();
		DeleteAll();

		OnSetTexts(textList, defaultPos, prefab);
	}

	private void OnSetTexts(string[] textList, Vector3 defaultPos, UILabel prefab)
	{
		Widgets.Reserve(textList.Length);
		uint digitCount = UINumber.CalcDigitCount(textList.Length);
		// If digitCount is 2, fmt becomes "{0:D2}", and labels are named 01, 02 and so on from 1.
		string fmt = string.Format("{0}{1}{2}", "{0:D", digitCount, '}');

		for (int i = 0, max = textList.Length; i < max; ++i )
		{
			var textUnit = textList[i];

			var cloneLabel = (UILabel)Instantiate(prefab);
			cloneLabel.name = string.Format(fmt, i + 1);
			cloneLabel.text = textUnit;
			var clonePrefabObject = cloneLabel.gameObject;

			var tr = clonePrefabObject.transform;
			tr.parent = transform;
			tr.localPosition = defaultPos;
			tr.localScale = prefab.transform.localScale;
			tr.localRotation = prefab.transform.localRotation;
			// The clones are positioned by Relocate but stay inactive.
			clonePrefabObject.SetActive(false);
			Widgets.Add(cloneLabel);
		}
		Relocate();
	}

	public void Clear()
	{
		if (false == IsAwaked) Awake();
		DeleteAll();
		Relocate();
	}

	private void DeleteAll()
	{
		for (int i = 0, max = Widgets.Count; i != max; ++i)
		{
			var widget = Widgets[i];
			try
			{
				// A failure on one entry is logged, and the loop moves on to the rest.
				Destroy(widget.gameObject);
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
			}
		}
		Widgets.Clear();
	}
}
