/*
 * Three credential kinds, numbered 0 to 2 as declared.
 */
namespace Evvoto.Mobile.Core
{
    public enum GatewayCredentialTypes
    {
        DEFAULT, AUTOTOPUP, ORDER
    }
}
