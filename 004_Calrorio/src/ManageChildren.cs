/*
 * MonoBehaviour whose Start and Update bodies are empty, so attaching it changes nothing.
 */
using UnityEngine;
using NaughtyAttributes;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine.UI;
using Calrorio.DataConnection.Presenter;

public class ManageChildren : MonoBehaviour 
{

	void Start () 
	{
	
	}
	
	void Update () 
	{
		
	}
}
