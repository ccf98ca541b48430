/*
 * Colours a sibling Image and/or Text from a list of conditional entries. Each entry folds its
 * compound items into one bool, and every entry that passes overwrites the colour, so the last
 * passing entry wins; if none pass, defaultColor is used. Its own source is empty, so hasQuery and
 * hasDepth report the queries and depths of the compound items' sources instead.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
	[AddComponentMenu("Presenter/Color Switch Presenter")]
	public class ColorSwitchPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Empty)]
		public PresenterPropertyProperty emptySource;

		public AppColorProperty defaultColor = new AppColorProperty();

		[ReorderableList]
		public List<SwitchBoolItem> switchBoolItems = new List<SwitchBoolItem>();

		public override void AddStateChangedAction()
		{
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return emptySource;
		}

		public override bool hasQuery(string queryMethodName, int depth, bool inclusive)
		{
			bool hasQuery = false;

			if (switchBoolItems != null)
			{
				foreach (SwitchBoolItem switchItem in switchBoolItems)
				{
					if (switchItem.compoundItems != null)
					{
						foreach (CompoundItem compoundItem in switchItem.compoundItems)
						{
							if (compoundItem.source != null)
							{
								// Once one source matches, the OR short-circuits and later sources
								// are not asked.
								hasQuery = hasQuery || compoundItem.source.hasQuery(queryMethodName, depth, inclusive);
							}
						}
					}
				}
			}

			return hasQuery;
		}

		public override bool hasDepth(int depth)
		{
			bool wantsDepth = false;

			if (switchBoolItems != null)
			{
				foreach (SwitchBoolItem switchItem in switchBoolItems)
				{
					if (switchItem.compoundItems != null)
					{
						foreach (CompoundItem compoundItem in switchItem.compoundItems)
						{
							if (compoundItem.source != null)
							{
								wantsDepth = wantsDepth || compoundItem.source.hasDepth(depth);
							}
						}
					}
				}
			}

			return wantsDepth;
		}

		protected override void UIRefreshDerived()
		{
			Image img = GetComponent<Image>();
			Text text = GetComponent<Text>();

			if (img == null && text == null)
			{
				return;
			}

			Color assignedColor = defaultColor.GetColor();

			foreach (SwitchBoolItem switchBoolItem in switchBoolItems)
			{
				// Starting from true means an entry with no compound items always passes. With
				// entries A and B both passing, B's colour is applied.
				bool status = true;

				foreach (CompoundItem item in switchBoolItem.compoundItems)
				{
					status = item.Process(status);
				}

				if (status)
					assignedColor = switchBoolItem.color.GetColor();
			}

			if (img != null)
				img.color = assignedColor;

			if (text != null)
				text.color = assignedColor;
		}
	}
}
