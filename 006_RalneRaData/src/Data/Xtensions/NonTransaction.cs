/*
 * Shared do-nothing transaction: disposing it has no effect and Rollback always throws
 * NotImplementedException.
 */
using System;

namespace RalneRa.Data
{
    public sealed class NonTransaction : ITransaction
    {
        public static NonTransaction Instance { get; } = new NonTransaction();


        public void Dispose()
        {
        }

        public void Rollback()
        {
            throw new NotImplementedException("This transaction does not support Rollback");
        }
    }
}
