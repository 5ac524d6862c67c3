/*
 * Account choices numbered 0 to 4, from SYSTEM to APP_POOL_IDENTITY.
 */
namespace Shared.Setup
{
    public enum AppPoolIdentity
    {
        SYSTEM = 0,
        LOCAL_SERVICE = 1,
        NETWORK_SERVICE = 2,
        SPECIFIC_USER = 3,
        APP_POOL_IDENTITY = 4
    }

}
