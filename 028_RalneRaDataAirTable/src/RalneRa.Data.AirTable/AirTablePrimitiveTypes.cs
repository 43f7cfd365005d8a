using RalneRa.Data.AirTable.Api;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Data.AirTable
{
    /// <summary>
    /// Types reference: https://support.airtable.com/docs/field-types-reference
    /// </summary>
    class AirTablePrimitiveTypes
    {
        public string AirTableTypeName { get; }


        private Func<Options, Type> typeGetter;


        /// <summary>
        /// A long text or short text value
        ///<list type="bullet">
        ///<item><description>Value: string or null</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes SingleLineText { get; }


        /// <summary>
        /// A long text or short text value
        ///<list type="bullet">
        ///<item><description>Value: string or null</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes MultilineText { get; }


        /// <summary>
        /// Select one from list of values
        ///<list type="bullet">
        ///<item><description>Value: string or null</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes SingleSelect { get; }


        /// <summary>
        /// A number value that can be integer or fractional
        ///<list type="bullet">
        ///<item><description>Value: long, or double when a precision is set</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes Number { get; }


        /// <summary>
        /// Automatically generated, unique integer
        ///<list type="bullet">
        ///<item><description>Invariant value: long</description></item>
        ///<item><description>Api value: long</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes AutoNumber { get; }


        /// <summary>
        /// Contains date without time
        ///<list type="bullet">
        ///<item><description>Invariant value: DateTime</description></item>
        ///<item><description>Api value: DateTime</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes Date { get; }


        /// <summary>
        /// Contains date with time
        ///<list type="bullet">
        ///<item><description>Invariant value: DateTime</description></item>
        ///<item><description>Api value: DateTime</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes DateTime { get; }


        /// <summary>
        /// Can be in one of two states, true if checked, false if unchecked
        ///<list type="bullet">
        ///<item><description>Invariant value: bool</description></item>
        ///<item><description>Api value: bool</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes Checkbox { get; }


        /// <summary>
        /// Counts the total value of the field
        ///<list type="bullet">
        ///<item><description>Invariant value: long</description></item>
        ///<item><description>Api value: long</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes Count { get; }


        /// <summary>
        /// Records the time a record is created
        ///   Does not take a user input.
        ///<list type="bullet">
        ///<item><description>Invariant value: DateTime</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes CreatedTime { get; }


        /// <summary>
        /// Records the time a record was last updated
        ///   Does not take a user input.
        ///<list type="bullet">
        ///<item><description>Invariant value: DateTime</description></item>
        ///</list>
        /// </summary>
        public static AirTablePrimitiveTypes LastModifiedTime { get; }


        public bool IsReadonly { get; }


        private static readonly Dictionary<string, AirTablePrimitiveTypes> mappings;


        static AirTablePrimitiveTypes()
        {
            SingleLineText = new AirTablePrimitiveTypes(
                airTableTypeName: "singleLineText",
                isReadonly: false,
                typeGetter: _ => typeof(string));

            MultilineText = new AirTablePrimitiveTypes(
                airTableTypeName: "multilineText",
                isReadonly: false,
                typeGetter: _ => typeof(string));

            SingleSelect = new AirTablePrimitiveTypes(
                airTableTypeName: "singleSelect",
                isReadonly: false,
                typeGetter: _ => typeof(string));

            Number = new AirTablePrimitiveTypes(
                airTableTypeName: "number",
                isReadonly: false,
                typeGetter: GetNumberDotNetTypeName);

            AutoNumber = new AirTablePrimitiveTypes(
                airTableTypeName: "autoNumber",
                isReadonly: true,
                typeGetter: _ => typeof(long));

            Date = new AirTablePrimitiveTypes(
                airTableTypeName: "date",
                isReadonly: false,
                typeGetter: _ => typeof(DateTime));

            DateTime = new AirTablePrimitiveTypes(
                airTableTypeName: "dateTime",
                isReadonly: false,
                typeGetter: _ => typeof(DateTime));

            Checkbox = new AirTablePrimitiveTypes(
                airTableTypeName: "checkbox",
                isReadonly: false,
                typeGetter: _ => typeof(bool));

            Count = new AirTablePrimitiveTypes(
                airTableTypeName: "count",
                isReadonly: true,
                typeGetter: _ => typeof(long));

            CreatedTime = new AirTablePrimitiveTypes(
                airTableTypeName: "createdTime",
                isReadonly: true,
                typeGetter: _ => typeof(DateTime));

            LastModifiedTime = new AirTablePrimitiveTypes(
                airTableTypeName: "lastModifiedTime",
                isReadonly: true,
                typeGetter: _ => typeof(DateTime));

            mappings = (new List<AirTablePrimitiveTypes>
            {
                SingleLineText, MultilineText, SingleSelect, Number, AutoNumber, Count, Date, DateTime, CreatedTime, LastModifiedTime, Checkbox
            }).ToDictionary(x => x.AirTableTypeName, x => x);
        }


        public Type GetDotNetTypeName(Options columnOptions = null) => typeGetter(columnOptions);


        private AirTablePrimitiveTypes(string airTableTypeName, bool isReadonly, Func<Options, Type> typeGetter)
        {
            AirTableTypeName = airTableTypeName;
            this.typeGetter = typeGetter;
            IsReadonly = isReadonly;
        }


        private static Type GetNumberDotNetTypeName(Options opt)
        {
            if ((opt?.Precision ?? 0) > 0)
            {
                return typeof(double);
            }

            return typeof(long);
        }


        public static bool GetByAirtableTypeName(string airTableTypeName, out AirTablePrimitiveTypes typeMapping)
        {
            return mappings.TryGetValue(airTableTypeName, out typeMapping);
        }


        public static IEnumerable<AirTablePrimitiveTypes> List()
        {
            return mappings.Values;
        }
    }
}
