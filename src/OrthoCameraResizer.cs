using UnityEngine;


/// <summary>
/// 平行投影カメラのリサイズヘルパー
/// </summary>
public class OrthoCameraResizer : MonoBehaviour
{
	/// <summary>
	/// 幅
	/// </summary>
	private float	width	= 0.0f;
	/// <summary>
	/// 高さ
	/// </summary>
	private float	height	= 0.0f;
}
