using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelbenor
{
	/// <summary>
	/// Default value of a setting: the property grid resets to it and names it in the
	/// description. ConfigBase.SetDefault changes it per device model.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DefaultAttribute : Attribute
	{
		private static readonly HashSet<Type> _converted = new HashSet<Type>();

		public object Default { get; set; }

		public DefaultAttribute(object value)
		{
			Default = value;
		}

		/// <summary>The range arguments are not used by the grid.</summary>
		public DefaultAttribute(object value, object minimum, object maximum)
			: this(value)
		{
		}

		/// <summary>
		/// Gives every default of the type's settings the type of its property, so that
		/// [Default(45)] on a double equals 45.0. Runs once per type.
		/// </summary>
		public static void ConvertDefaults(Type type)
		{
			lock (_converted)
			{
				if (!_converted.Add(type)) return;

				foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(type))
				{
					DefaultAttribute a = p.Attributes[typeof(DefaultAttribute)] as DefaultAttribute;
					if (a != null) a.Default = ConvertTo(a.Default, p.PropertyType);
				}
			}
		}

		public static object ConvertTo(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.ToObject(type, value);
			return Convert.ChangeType(value, type, App.NumberFormat);
		}
	}

	/// <summary>
	/// A setting that only administrators (user level 6 and up) may change. Others see it, read
	/// only, after ticking "Show all" in the settings window.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class AdminAttribute : Attribute, Common.IHide
	{
		public bool Hide
		{
			get { return !ChildConfig.ShowAll; }
		}
	}

	/// <summary>A setting that takes effect after a restart.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class RestartAttribute : Attribute
	{
	}

	/// <summary>A setting shown only for the listed device models ("CS501,CS502").</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DeviceAttribute : Attribute, Common.IHide
	{
		private readonly string[] _devices;

		public DeviceAttribute(string devices)
		{
			_devices = devices.Split(',').Select(d => d.Trim()).ToArray();
		}

		public bool IsCurrent
		{
			get { return Devices.Current != null && _devices.Contains(Devices.Current.GetName); }
		}

		public virtual bool Hide
		{
			get { return !IsCurrent; }
		}
	}

	/// <summary>A setting hidden for the listed device models.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class NotDeviceAttribute : DeviceAttribute
	{
		public NotDeviceAttribute(string devices)
			: base(devices)
		{
		}

		public override bool Hide
		{
			get { return IsCurrent; }
		}
	}

	/// <summary>A setting of channel n (0-based), hidden when the profile has no such channel.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ChannelAttribute : Attribute, Common.IHide
	{
		private readonly int _channel;

		public ChannelAttribute(int channel)
		{
			_channel = channel;
		}

		public bool Hide
		{
			get { return !Channel.Instance.IsChannel(_channel); }
		}
	}

	/// <summary>A setting shown only while the profile's drift compensation is as given.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DriftCompensateAttribute : Attribute, Common.IHide
	{
		private readonly bool _driftCompensate;

		public DriftCompensateAttribute(bool driftCompensate)
		{
			_driftCompensate = driftCompensate;
		}

		public bool Hide
		{
			get { return Profile.Instance.DriftCompensate != _driftCompensate; }
		}
	}

	/// <summary>A setting shown only while the profile's IR furnace is as given.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class IRFAttribute : Attribute, Common.IHide
	{
		private readonly bool _irFurnace;

		public IRFAttribute(bool irFurnace)
		{
			_irFurnace = irFurnace;
		}

		public bool Hide
		{
			get { return Profile.Instance.IRFurnace != _irFurnace; }
		}
	}
}
