/*
 * Logs the object's name with activeInHierarchy and activeSelf from Awake, OnEnable and Start,
 * showing the activation state each Unity callback sees.
 */
using UnityEngine;

public class InactivateTest : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
    {
        Debug.Log("MonoBehaviour.Awake(" + name + ") = " + gameObject.activeInHierarchy + ", " + gameObject.activeSelf);
	}

    void Start()
    {
        Debug.Log("MonoBehaviour.Start(" + name + ") = " + gameObject.activeInHierarchy + ", " + gameObject.activeSelf);
    }
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    void OnEnable()
    {
        Debug.Log("MonoBehaviour.OnEnable(" + name + ") = " + gameObject.activeInHierarchy + ", " + gameObject.activeSelf);
    }
}
