using System.Windows.Controls;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 虚拟动态加载布局完毕的回调
    /// </summary>
    public delegate void VirtualizingWrapPanelArrangedCallBack();


    /// <summary>
    /// 每个Item的回调
    /// </summary>
    /// <param name="parentTag"></param>
    /// 参数用法，父节点标识，传入的参数为Item所属父节点的Tag
    /// <param name="nIndex"></param>
    /// 参数用法，控件在父节点模型列表从0开始的索引数
    /// <param name="nFlag"></param>
    /// 参数用法，0读取数据，1释放资源
    /// 当nFlag为0的时候，将数据从父节点模型列表中读取
    /// 当nFlag为1的时候，释放索引为nIndex所指代的数据对象相关资源
    public delegate void VirtualizingWrapPanelCallBack(object parentTag,int nIndex,int nFlag);
}
