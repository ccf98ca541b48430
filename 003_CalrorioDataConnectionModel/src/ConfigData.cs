/*
 * Database item pairing one string key with a string value.
 */
using System;
using UnityEngine;
namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class ConfigData:DatabaseItem
	{
		public string key;
		public string value;
	}
}
