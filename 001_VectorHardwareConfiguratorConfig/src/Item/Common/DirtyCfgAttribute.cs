/*
 * A marker attribute; DirtyCfgObservableObject fires the dirty-configuration event for properties
 * that carry it.
 */
using System;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DirtyCfgAttribute : Attribute
	{
		public DirtyCfgAttribute()
		{
		}
	}
}
