/*
 * Shows a kg count in the attached GUIText, starting from 0 kg.
 */
using UnityEngine;

public class WeightCounter : MonoBehaviour 
{
	void Start () 
	{		
		gameObject.GetComponent<GUIText>().text = "0 kg";
	}
	
	public void SetCollectedWeight(int weight)
	{
		gameObject.GetComponent<GUIText>().text = weight+" kg";
	}
}
