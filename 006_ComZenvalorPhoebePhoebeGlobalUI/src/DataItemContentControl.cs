namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
}
