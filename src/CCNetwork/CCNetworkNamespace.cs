/*
 * PlayerMgr.cs names the namespace CCNetwork, from which the code uses nothing; this empty type
 * makes the namespace exist.
 */
namespace CCNetwork
{
    internal static class CCNetworkNamespace
    {
    }
}
