/*
 * Callback types that set and read a button's enabled state.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void LoginObbeTiaButtonEnableDelegate(bool isEnable);
    public delegate bool GetLoginObbeTiaButtonEnableDelegate();
}
