/*
 * Passes the text value read through stringSource on as a one-entry parameter set for the query
 * named in param. The UI refresh does nothing, and the value is read only when GetParams is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// Hands a text property of one query on as a parameter of another query.
	/// </summary>
	[AddComponentMenu("Presenter/String Param Presenter")]
	public class StringParamPresenter : Presenter, IPresenterParamSource
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Text)]
		public PresenterPropertyProperty stringSource;

		public PresenterParamProperty param;

		public override void AddStateChangedAction()
		{
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return stringSource;
		}

		public KeyValuePair<string, Dictionary<string, System.Object>> GetParams()
		{
			// Without a query name or a parameter name, the default pair comes back. It has a null
			// key and a null dictionary, not an empty one.
			if (param == null || string.IsNullOrEmpty(param.queryMethodName) || string.IsNullOrEmpty(param.paramName))
			{
				return new KeyValuePair<string, Dictionary<string, System.Object>>();
			}
			var values = new Dictionary<string, System.Object>() { { param.paramName, GetPropertyValue<string>() } };
			return new KeyValuePair<string, Dictionary<string, System.Object>>(param.queryMethodName, values);
		}

		protected override void UIRefreshDerived()
		{
		}
	}
}
