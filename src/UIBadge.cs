using UnityEngine;

/// <summary>
/// Notification badge on a label: shows a count or a short text, and hides itself when there is
/// nothing to show (a count of 0 or an empty text).
/// </summary>
public class UIBadge : MonoBehaviour
{
	public UILabel Label;

	private uint NumberValue_;
	private string TextValue_ = string.Empty;

	public uint NumberValue
	{
		get { return NumberValue_; }
		set
		{
			NumberValue_ = value;
			TextValue = (0 == value) ? string.Empty : value.ToString();
		}
	}

	public string TextValue
	{
		get { return TextValue_; }
		set
		{
			TextValue_ = (null == value) ? string.Empty : value;
			if (null != Label)
				Label.text = TextValue_;
			gameObject.SetActive(0 < TextValue_.Length);
		}
	}
}
