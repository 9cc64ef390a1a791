namespace ET9300Utilities.Sii
{
    /// <summary>
    /// The SII category codes of ETG.1000.6.
    /// </summary>
    internal enum CategoryType
    {
        NOP = 0,
        Strings = 10,
        General = 30,
        FMMU = 40,
        SyncManager = 41,
        TxPDO = 50,
        RxPDO = 51,
        DC = 60
    }
}
