using UnityEngine;
using Xunit;

// UINumber: a value shorter than its digit sprites sits against the edge that the pivot names.
public class NumberTests
{
	[Fact]
	public void ShortValueSitsAtThePivotsEdge()
	{
		var go = new GameObject("Number");
		for (int i = 0; i < 3; ++i)
		{
			var digit = new GameObject(i.ToString());
			digit.AddComponent<UISprite>();
			digit.transform.parent = go.transform;
			digit.transform.localScale = new Vector3(10, 10, 1);
			digit.transform.localPosition = new Vector3(-10 * i, 0, 0);
		}
		UINumber number = go.AddComponent<UINumber>();
		number.Pivot = UINumber.PivotType.Left;
		number.Value = 7;
		float left = number.NumberSprites[0].transform.localPosition.x;
		number.Pivot = UINumber.PivotType.Right;
		number.Value = 7;
		Assert.Equal((-20f, 0f), (left, number.NumberSprites[0].transform.localPosition.x));
	}
}
