/*
 * Reads `DescriptionAttribute` text from enum members, falling back to the member name, and builds
 * value-and-description lists for a whole enum type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Daltaria
{
    public class ValueDescription
    {
        public Enum Value { get; set; }
        public string Description { get; set; }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// `eValue` must be a single defined member: the field is looked up by `ToString()`, so a
        /// flags combination or an undefined number finds no field and the call throws.
        /// </summary>
        public static string Description(this Enum eValue)
        {
            var nAttributes = eValue.GetType().
                                GetField(eValue.ToString()).
                                GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (nAttributes.Any() == false)
            {
                return eValue.ToString();
            }

            var descriptionAttribute = nAttributes.First() as DescriptionAttribute;
            return descriptionAttribute.Description;
        }

        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions<TEnum>()
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            // The generic constraints cannot require an enum, so this runtime check rejects other
            // structs.
            if (typeof(TEnum).IsEnum == false)
            {
                throw new ArgumentException("TEnum must be an Enumeration type");
            }

            // Returned as a materialized list in declaration order, one entry per defined value.
            return Enum.GetValues(typeof(TEnum))
                          .Cast<Enum>()
                          .Select(e => new ValueDescription()
                          {
                              Value = e,
                              Description = e.Description()
                          })
                          .ToList();
        }
    }
}
