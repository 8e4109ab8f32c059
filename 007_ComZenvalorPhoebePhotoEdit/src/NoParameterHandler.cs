namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 这是个无参数无返回数的事件指针
    /// </summary>
    public delegate void NoParameterHandler();
}
