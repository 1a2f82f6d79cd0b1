using System;

namespace Talrotro.FunctionBuilder.Common.Logging
{
    /// <summary>
    /// Hands out the logger for an owner.
    /// </summary>
    public interface IFbLogger
    {
        ILogger GetLogger(object owner);
    }

    public interface ILogger
    {
        void Info(string message);

        void ErrorException(string message, Exception exception);
    }
}
