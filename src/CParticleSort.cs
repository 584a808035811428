/*
 * Applies the inspector-chosen sorting layer to the attached particle system's renderer at
 * startup.
 */
using UnityEngine;

public class CParticleSort : MonoBehaviour
{
    public string m_strSortingLayer = "Default";

	void Start()
    {
        particleSystem.renderer.sortingLayerName = m_strSortingLayer;
	}
	
	void Update()
    {
	}
}
