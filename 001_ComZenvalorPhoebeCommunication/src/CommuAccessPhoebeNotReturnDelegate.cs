/*
 * Declares a callback that takes DelegateBasePostArgs and returns nothing.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void CommuAccessPhoebeNotReturnDelegate(DelegateBasePostArgs postArgs);
}
