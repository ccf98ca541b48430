/*
 * Component whose Start and Update bodies are empty, so it does nothing.
 */
using UnityEngine;
using Calrorio.DataConnection.Presenter;

public class ParentalGateCharLimit : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{
	
	}
}
