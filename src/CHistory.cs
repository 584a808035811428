using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid objects are assigned through the Unity inspector.
/// </summary>
public class CHistory : MonoBehaviour {

	public List<GameObject> m_listGrid;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetHistory(int nPoint, List<int> listLevel)
    {
    }
}
