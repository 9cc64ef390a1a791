using System;

namespace ET9300Utilities
{
    /// <summary>
    /// The parts of this library a log message can come from; Logger.ModuleFilter holds the
    /// modules whose messages are written. Notdefined messages are never filtered.
    /// </summary>
    [Flags]
    public enum SscModule
    {
        Notdefined = 0,
        EsiSii = 0x01,
        Network = 0x02
    }
}
