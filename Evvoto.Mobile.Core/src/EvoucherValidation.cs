/*
 * E-voucher check outcomes with aliases. Failed and ClientError both equal Rescan, and Expired and
 * RequestRefresh both equal UserRefreshNeeded.
 */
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
        AlreadyScanned,
        Maxed,
        Unreached = Idle,
        Expired = UserRefreshNeeded,
        RecentlyUpdated = AlreadyScanned,
        Failed = Rescan,
        InvalidCode = Invalid,
        RequestRefresh = UserRefreshNeeded,
        NotEnoughCredit = Maxed,
        ClientError = Rescan,
        AlreadySent = AlreadyScanned
    }
}
