using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Tools.Excel;
using Xunit;

namespace RalneRa.Tests.Excel
{
    public class RetryExcelAccessorDecoratorTests
    {
        private const int RPC_E_CALL_REJECTED = unchecked((int)0x80010001);

        [Fact]
        public void WithRetry_RetriesCallsExcelRejects_AndGivesUpOnOtherErrors()
        {
            var excel = new InMemoryApplication();
            var accessor = new StandInExcelAccessor(excel).WithRetry();
            var attempts = 0;

            var hwnd = accessor.Eval(a => ++attempts < 3 ? throw new COMException("Call was rejected by callee.", RPC_E_CALL_REJECTED) : a.Hwnd);
            accessor.Run(a =>
            {
                if (++attempts < 5) throw new COMException("Call was rejected by callee.", RPC_E_CALL_REJECTED);
                a.Workbooks.Add();
            });

            Assert.Equal(excel.Hwnd, hwnd);
            Assert.Equal(5, attempts);
            Assert.Equal("Book1", excel.ActiveWorkbook.Name);
            Assert.Same(accessor, accessor.WithRetry());
            Assert.Throws<COMException>(() => accessor.Run(a => { attempts++; a.Workbooks.Open("missing.xlsx"); }));
            Assert.Throws<InvalidOperationException>(() => accessor.Eval<int>(a => { attempts++; throw new InvalidOperationException(); }));
            Assert.Equal(7, attempts);
        }
    }
}
