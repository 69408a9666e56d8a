/*
 * Available rule sets; SingleCampaign is the only declared member.
 */
namespace Obvofen.Core
{
    public enum RuleSetType
    {
        SingleCampaign,
    }
}
