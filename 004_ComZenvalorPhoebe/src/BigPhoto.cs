namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 大图显示界面，请求来自什么地方，根据这个确定是否能够切换到全屏状态
    /// </summary>
    public enum BigShowPhotoFromEnum
    {
        /// <summary>
        /// Only the source of the request is recorded here; the full-screen decision is made by the
        /// caller.
        /// </summary>
        Basket,
        Right
    }
    /// <summary>
    /// 双击图片大图呈现类型
    /// </summary>
    public enum DisplayType
    {
        /// <summary>
        /// 图片列表最后一项
        /// </summary>
        TipGrid,
        /// <summary>
        /// 图片列表最后一项包含版本更新
        /// </summary>
        UpdateTipGrid,
        /// <summary>
        /// 图片列表大图未加载完成
        /// </summary>
        LoadingGrid,
        /// <summary>
        /// 图片列表大图加载失败或无图片
        /// </summary>
        LoadTipGrid,
    }
}
