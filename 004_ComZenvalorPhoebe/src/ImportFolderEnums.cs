namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 受选择的状态枚举
    /// 用于区分树节点在四种状态下显示不同图片的情况
    /// </summary>
    public enum TreeItemSelectedState
    {
        /// <summary>
        /// 全选
        /// </summary>
        AllSelected = 0,
        /// <summary>
        /// 单选
        /// </summary>
        SingleSelected = 1,
        /// <summary>
        /// 没有被选中
        /// </summary>
        NotSelected = 2,
        /// <summary>
        /// 虚选
        /// </summary>
        VirtualSelected = 3
    } 
    /// <summary>
    /// Explicit values 0 to 2 set the stored number for each source of a folder import, so
    /// reordering members keeps their meaning.
    /// </summary>
    public enum ImportFolderType
    {
        BYPHOEBESTART=0,//软件启动
        DONTBYUSER=1,//不是用户操作
        DOBYUSER=2,//用户操作
    }
}
