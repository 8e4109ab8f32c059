namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 定义平台编辑操作委托类型
    /// </summary>
    public delegate void EditOperationDelegate(EditOperation sender, EditOperationEventArgs args);

}
