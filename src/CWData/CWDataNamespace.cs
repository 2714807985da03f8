/*
 * NPC.cs names the namespace CWData, from which the code uses nothing; this empty type makes the
 * namespace exist.
 */
namespace CWData
{
    internal static class CWDataNamespace
    {
    }
}
