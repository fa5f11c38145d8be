/*
 * A type converter that lets a HexValue be edited as text. A string is turned into a HexValue
 * through HexValue.Parse, and a HexValue is shown through its own ToString. Other source or target
 * types fall through to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ModBusCommunication
{
    /// <summary>
    /// Converts HexValue to and from its hex text, e.g. in property grids.
    /// </summary>
    public class HexConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return HexValue.Parse((string)value);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is HexValue)
                return ((HexValue)value).ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
