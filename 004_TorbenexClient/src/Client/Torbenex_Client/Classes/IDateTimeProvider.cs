/*
 * Puts reading the current time, as a DateTimeOffset, behind an interface.
 */
using System;

namespace Torbenex
{
    public interface IDateTimeProvider
    {
        DateTimeOffset Now();
    }
}
