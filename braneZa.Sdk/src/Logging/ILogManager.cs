/*
 * Declares a factory that hands out loggers by name or by type.
 */
using System;

namespace TorriRa.Logging
{
    public interface ILogManager
    {
        ILogger GetLogger(string name);
        ILogger GetLogger(Type type);
    }
}
