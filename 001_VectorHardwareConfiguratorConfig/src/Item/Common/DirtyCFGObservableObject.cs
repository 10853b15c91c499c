/*
 * A Set that also fires the application-wide dirty-configuration event, but only when the value
 * really changed and the property is marked with DirtyCfgAttribute.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using GalaSoft.MvvmLight;
using System.Runtime.CompilerServices;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
	public class DirtyCfgObservableObject : ObservableObject
	{
		protected bool Set<T>(ref T field, T newValue = default(T), [CallerMemberName] string propertyName = null)
		{
			var changed = base.Set<T>(ref field, newValue, propertyName);
			if (changed)
			{
				// propertyName must name a property of the runtime type, because the lookup result
				// goes straight to IsDefined.
				if (System.Attribute.IsDefined(this.GetType().GetProperty(propertyName), typeof(DirtyCfgAttribute)))
					Singleton<InternEventManager>.Instance.FireDirtyCfg();
			}
			return changed;
		}
	}
}
