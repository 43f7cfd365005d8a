/*
 * Returns the accessor unchanged if it is already a RetryExcelAccessorDecorator and wraps it
 * otherwise, so calling WithRetry twice does not nest retry loops.
 */
namespace RalneRa.Tools.Excel
{
    public static class RetryExcelAccessorDecoratorExtensions
    {
        public static RalneRa.Apps.Contract.IExcelAccessor WithRetry(this RalneRa.Apps.Contract.IExcelAccessor excelAccessor)
        {
            if(excelAccessor is RetryExcelAccessorDecorator r)
            {
                return r;
            }
            return new RetryExcelAccessorDecorator(excelAccessor);
        }
    }
}
