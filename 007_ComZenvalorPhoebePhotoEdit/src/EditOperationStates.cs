using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 编辑操作运行的状态
    /// </summary>
    public enum EditOptState
    {
        /// <summary>
        /// 编辑操作未开始执行
        /// </summary>
        NotStart,
        /// <summary>
        /// 编辑操作正在执行
        /// </summary>
        Processing,
        /// <summary>
        /// 编辑操作已完成执行（执行成功或是失败）
        /// </summary>
        Completed
    }
    /// <summary>
    /// 编辑操作结果
    /// </summary>
    public enum OptResult
    {
        /// <summary>
        /// 未知结果
        /// </summary>
        Unkown,
        /// <summary>
        /// 编辑操作执行成功
        /// </summary>
        S_SUCC,
        /// <summary>
        /// 编辑操作执行失败
        /// </summary>
        E_FAIL
    }

}
