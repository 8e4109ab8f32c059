namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Context menu entries for transfer jobs; Separator is a divider, not an action.
    /// </summary>
    public enum TranJobMenuItems
    {
        ViewPhoto, // 预览
        OpenInWebBrowser,   // 打开
        Delete, // 删除
        Separator,// 分隔栏
        OpenBy, // 使用...打开
        OpenInExplorer  // 在文件夹中显示

    }
}
