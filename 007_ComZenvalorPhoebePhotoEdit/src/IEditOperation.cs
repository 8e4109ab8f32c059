/*
 * Declares the single method an edit operation provides to perform its edit.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public interface IEditOperation
    {
        /// <summary>
        /// 执行编辑
        /// </summary>
        void ExecuteEdit();
    }
}
