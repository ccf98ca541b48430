/*
 * A serializable pairing of an AppColorProperty with a list of CompoundItem entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Calrorio.DataConnection.Presenter
{
	[Serializable]
	public class SwitchBoolItem
	{
		public AppColorProperty		color = new AppColorProperty();
		public List<CompoundItem>	compoundItems = new List<CompoundItem>();
	}
}
