namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Ids of reward attribute kinds, as sent in ApiRewardAttribute.attributeId. Location starts at 1,
    /// so an attribute whose id is missing (0) never counts as one.
    /// </summary>
    public enum RewardAttributes
    {
        Location = 1
    }
}
