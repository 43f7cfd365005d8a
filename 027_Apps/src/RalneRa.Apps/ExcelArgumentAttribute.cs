using System;

namespace RalneRa.Apps
{
    /// <summary>
    /// This attribute is used to model how the add-in exposes parameters of methods
    /// to Excel and Visual Basic for Applications (VBA). You can control a
    /// function's parameter list by making the attribute applicable to arguments
    /// of a method.
    /// </summary>
    /// <example>
    /// <code>
    /// QsWrite(
    ///    [ExcelArgument(AllowReference=ExcelDefault.True)] object cellOrName, 
    ///    [ExcelArgument(Description="Value to write")] object value=null,
    ///    [ExcelArgument(Description="If specified, writes value to this property of the reference.")] string propertyPath=null
    /// )
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false, AllowMultiple = false)]
    public class ExcelArgumentAttribute : Attribute
    {
        public ExcelArgumentAttribute()
        {
        }

        public ExcelArgumentAttribute(string description)
        {
            Description = description;
        }

        /// <summary>
        /// Specifies the name of the argument. Arguments shall be named in
        /// compliance with Visual Basic for Applications rules
        /// </summary>
        public string Name;

        /// <summary>
        /// Specifies a user friendly description for the usage of this argument.
        /// </summary>
        public string Description;

        /// <summary>
        /// Specifies a whether or not passing a cell reference to this
        /// parameter is permitted.
        /// </summary>
        public bool AllowReference;
    }
}
