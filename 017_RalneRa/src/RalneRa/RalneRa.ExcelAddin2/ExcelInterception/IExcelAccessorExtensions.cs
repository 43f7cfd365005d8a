/*
 * Entry point for wrapping an accessor in interceptors; unlike the wrapper's constructor, both
 * options default to false here, so by default no interceptors are queued.
 */
using RalneRa.Apps.Contract;
using System;

namespace RalneRa.Tools.Excel
{
    public static class IExcelAccessorExtensions
    {
        public static ExcelInterceptionAccessorWrapper Intercept(
            this IExcelAccessor excelAccessor, 
            bool ensureMainThread = false, 
            bool autoReleaseCom = false)
        {
            // Wrapping a wrapper is refused with a plain Exception.
            if (excelAccessor is ExcelInterceptionAccessorWrapper)
            {
                throw new Exception("Already intercepted");
            }

            return new ExcelInterceptionAccessorWrapper(
                excelAccessor,
                ensureMainThread,
                autoReleaseCom);
        }
    }
}
