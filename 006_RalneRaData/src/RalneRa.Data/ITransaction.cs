/*
 * Disposable handle from IDataContext.BeginTransactionAsync that offers an explicit Rollback.
 */
using System;

namespace RalneRa.Data
{
    public interface ITransaction : IDisposable
    {
        void Rollback();
    }
}
