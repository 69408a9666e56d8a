/*
 * Six SkullSentry states, lettered a through f in declaration order.
 */
namespace Obvofen.Core.Factories.Entities
{
    public enum SkullSentryState
    {
        aDisabled,
        bSpawning,
        cRotatingSkulls,
        dShooting,
        eCloaking,
        fReapears,
    }
}
