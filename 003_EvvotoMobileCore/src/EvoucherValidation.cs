namespace Evvoto.Mobile.Core
{
    public enum EvoucherValidation
    {
        Idle,
        Valid,
        Invalid,
        UserRefreshNeeded,
        Redeemed,
        Rescan,
        AlreadyScanned
    }
}
