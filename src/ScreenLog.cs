/*
 * 차후 개발 도구용으로 사용하는 Util Script
 * 
 */

using UnityEngine;


/// <summary>
/// Draws one fixed text field each GUI pass, for development use.
/// </summary>
public class ScreenLog : MonoBehaviour
{

    public string Print = string.Empty;

    public Rect Area = new Rect(0, 20, 400, 20);
	
	// Update is called once per frame
	void Update ()
    {
        
	}

    void OnGUI()
    {
        GUI.Label(Area, Print);
    }
}
