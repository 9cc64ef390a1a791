namespace ET9300Utilities
{
    /// <summary>
    /// EtherCAT vendor ids that this library treats specially.
    /// </summary>
    public enum VendorIDs : uint
    {
        Privalix = 0x00000002
    }
}
