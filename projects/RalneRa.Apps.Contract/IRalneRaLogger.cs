using System;

namespace RalneRa.Apps.Contract
{
    public interface IRalneRaLogger
    {
        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}
