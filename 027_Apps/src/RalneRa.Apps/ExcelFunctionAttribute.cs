using System;

namespace RalneRa.Apps
{
    /// <summary>
    /// This attribute is used to model how the add-in exposes methods to Excel 
    /// and Visual Basic for Applications (VBA). You can control how a method 
    /// is accessed by Excel and a variety of other characteristics.
    /// </summary>
    /// <example>
    /// <code>
    /// [ExcelFunction(Name="AddIntegerNumbers")]
    /// static public int Add(int a, int b)
    /// {
    ///   return a + b;
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(System.AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ExcelFunctionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelFunctionAttribute"/> class.
        /// </summary>
        public ExcelFunctionAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelFunctionAttribute"/> class with a custom function name.
        /// </summary>
        /// <param name="name">Name of the function.</param>
        public ExcelFunctionAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Specifies the name of the function. This is typically unnecessary,
        /// <para/> since AddIns register functions with the exact case as the method.
        /// <para/>
        /// This property will only be useful in the situation where your function has
        /// a name that cannot be represented in C#. In that case you can specify FunctionName
        /// as a known working name, and change the Method property to something that cannot
        /// be accessed by Excel.
        /// </summary>
        public string Name;

        /// <summary>
        /// Specifies a user friendly description for the function that is displayed in the
        /// description field for the wizard.
        /// </summary>
        public string Description;

        /// <summary>
        /// Specifies the category for the function. This is used to organize the functions by the wizard.
        /// Multiple, semi-colon separate categories are allowed.
        /// </summary>
        public string Category;

        /// <summary>
        /// Specifies a help text.
        /// </summary>
        public string HelpTopic;

        /// <summary>
        /// If this is true, Excel will consider the function to be volatile, which means that it will
        /// automatically recalculate every time Excel performs a calculation, regardless of
        /// whether or not it detects that that function is dependent on it. This defaults to false.
        /// </summary>
        public bool IsVolatile;

        /// <summary>
        /// If IsHidden is set, the function will not be accessible from the function wizard.
        /// It will still exist as a function, and will be able to appear in code and accessible
        /// from the immediate window, so it may have some utility when setting type of functions to
        /// macro type, etc.
        /// </summary>
        public bool IsHidden;

        /// <summary>
        /// Specifies whether or not errors eminating from the function will be handled
        /// by Excel. This defaults to false, meaning Excel will expose error messages from
        /// the function. If set true, then the add-in will catch the error and return a
        /// user friendly error message back to Excel.
        /// </summary>
        public bool IsExceptionSafe;

        /// <summary>
        /// Specifies whether or not the function is macro type. Macro functions
        /// have limited access to things such as the excel caller object, and can also
        /// go into a locked state. It is sometimes necessary to set this property to true to
        /// enable code to do things such as add formulas to cells, which is otherwise a read only
        /// operation.
        /// </summary>
        public bool IsMacroType;

        /// <summary>
        /// Specifies whether or not it is safe to have multiple threads perform simultaneous
        /// calls to this function, or if the function is stateless and protected from other calls on
        /// the stack by other threads. The default is false, it is generally recommended that
        /// a function be designed to be thread safe.
        /// </summary>
        public bool IsThreadSafe;

        /// <summary>
        /// Specifies whether or not the function is safe to be scheduled on a remote
        /// cluster call engine. There is rarely a reason to set this function to false.
        /// </summary>
        public bool IsClusterSafe;

        /// <summary>
        /// Specifies whether or not this function must be explicitly registered, or can be registered as part 
        /// of the auto registration. Setting this to true will mean that the function will only
        /// be registered if an explicit registration call has been made.
        /// </summary>
        public bool ExplicitRegistration;

        /// <summary>
        /// The add-in by default will generate an error on load if the function name being used
        /// is already in use in the global Excel namespace. (i.e in another add-in, or VBA, or an existing name or function in Excel). 
        /// In some cases this can generate false positives when your add-in is loaded multiple times.
        /// Setting SuppressOverwriteError to <code>true</code> will suppress the error in these cases.        
        /// </summary>
        public bool SuppressOverwriteError;

    }
}
