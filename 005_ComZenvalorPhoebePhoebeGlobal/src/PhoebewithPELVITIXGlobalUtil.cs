/*
 * Declares an internal class with no members, visible only inside this assembly.
 */
namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    class PhoebewithPELVITIXGlobalUtil
    {

    }
}
