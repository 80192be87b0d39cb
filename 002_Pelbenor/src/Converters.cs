using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Pelbenor
{
	/// <summary>
	/// On/off texts for a bool setting.
	/// </summary>
	public class ConverterBoolOnOff : BooleanConverter
	{
		protected virtual string TextTrue
		{
			get { return Msg.Config.Converter.BoolOnOff.True; }
		}

		protected virtual string TextFalse
		{
			get { return Msg.Config.Converter.BoolOnOff.False; }
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is bool)
				return (bool)value ? TextTrue : TextFalse;

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return (string)value == TextTrue;

			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// BeepWav: true plays the WAV files of the Sounds folder, false beeps the speaker (Beep.Play).
	/// </summary>
	public class ConverterBoolWav : ConverterBoolOnOff
	{
		protected override string TextTrue
		{
			get { return Msg.Config.Converter.BoolWav.True; }
		}

		protected override string TextFalse
		{
			get { return Msg.Config.Converter.BoolWav.False; }
		}
	}

	/// <summary>
	/// Shown with "." as decimal point; a typed "," is taken as one too.
	/// </summary>
	public class ConverterDouble : DoubleConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is double)
				return ((double)value).ToString(App.NumberFormat);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return double.Parse(((string)value).Replace(',', '.'), NumberStyles.Float, NumberFormatInfo.InvariantInfo);

			return base.ConvertFrom(context, culture, value);
		}
	}

	public class ConverterInt : Int32Converter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is int)
				return ((int)value).ToString(NumberFormatInfo.InvariantInfo);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return int.Parse(((string)value).Trim(), NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Seconds shown as time, the way XTextBox shows them: 45, 01:30, 01:00:00. Read back from
	/// "s", "m:s" or "h:m:s".
	/// </summary>
	public class ConverterIntTime : Int32Converter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is int)
			{
				int time = (int)value;

				if (time < 60) return time.ToString(NumberFormatInfo.InvariantInfo);
				if (time < 3600) return String.Format("{0:00}:{1:00}", time / 60, time % 60);
				return String.Format("{0:00}:{1:00}:{2:00}", time / 3600, time % 3600 / 60, time % 60);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string[] parts = ((string)value).Split(':');

				if (parts.Length > 3)
					throw new FormatException((string)value);

				int time = 0;
				foreach (string part in parts)
					time = time * 60 + int.Parse(part.Trim(), NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				return time;
			}

			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// A table setting (HeaterPID[], HeaterFraction[]) is shown by its number of rows and edited
	/// in its own window.
	/// </summary>
	public class ConverterArray : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
				return "[" + (value == null ? 0 : ((Array)value).Length) + "]";

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// The balance's port settings in one line, or Off when no port is set. Edited in FormBalance.
	/// </summary>
	public class ConverterBalance : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is Balance)
			{
				Balance balance = (Balance)value;

				if (!balance.CanWork)
					return Msg.Config.Converter.BoolOnOff.False;

				return String.Format("{0}, {1}, {2}, {3}, {4}", balance.ComPort, balance.BaudRate, balance.ByteSize, balance.Parity, balance.StopBits);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// The ports FormStartup offers. Other names may be typed, and an empty one is kept.
	/// </summary>
	public class ConverterStringCom : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(Enumerable.Range(1, 20).Select(i => "COM" + i).ToArray());
		}
	}

	/// <summary>
	/// UseAutecCommunication: the port of the automation link, or Off for none (an empty name).
	/// </summary>
	public class ConverterEnumAutec : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new[] { "" }.Concat(Enumerable.Range(1, 20).Select(i => "COM" + i)).ToArray());
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && "".Equals(value))
				return Msg.Config.Converter.BoolOnOff.False;

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (Msg.Config.Converter.BoolOnOff.False.Equals(value))
				return "";

			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// An enum shown by a text of its own instead of its name.
	/// </summary>
	public abstract class ConverterEnumText : EnumConverter
	{
		protected ConverterEnumText(Type type)
			: base(type)
		{
		}

		protected abstract string Text(object value);

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && EnumType.IsInstanceOfType(value))
				return Text(value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				foreach (object item in Enum.GetValues(EnumType))
					if (Text(item) == (string)value)
						return item;

			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Hydrogen units by their Msg.Units texts.
	/// </summary>
	public class ConverterEnumH : ConverterEnumText
	{
		public ConverterEnumH()
			: base(typeof(ConfigBase.UnitHEnum))
		{
		}

		protected override string Text(object value)
		{
			return Msg.GetValue(typeof(Msg.Units), value.ToString());
		}
	}

	/// <summary>
	/// Surface carbon units by their Msg.Units texts, in the order of Units.GetElementsList.
	/// </summary>
	public class ConverterEnumX : ConverterEnumText
	{
		public ConverterEnumX()
			: base(typeof(ConfigBase.UnitXEnum))
		{
		}

		protected override string Text(object value)
		{
			switch ((ConfigBase.UnitXEnum)value)
			{
				case ConfigBase.UnitXEnum.ConcentrationC: return Msg.Units.C;
				case ConfigBase.UnitXEnum.ConcentrationCO2: return Msg.Units.CO2;
			}

			return Msg.GetValue(typeof(Msg.Units), value.ToString());
		}
	}

	/// <summary>
	/// Board versions by their number.
	/// </summary>
	public class ConverterBoardVersion : ConverterEnumText
	{
		public ConverterBoardVersion()
			: base(typeof(Profile.BoardVersion))
		{
		}

		protected override string Text(object value)
		{
			if ((Profile.BoardVersion)value == Profile.BoardVersion.Unspecified)
				return value.ToString();

			return ((int)value).ToString(NumberFormatInfo.InvariantInfo);
		}
	}
}
