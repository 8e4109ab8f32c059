/*
 * Keeps an undo/redo history of operation commands in two stacks. Add pushes a command onto the
 * undo stack. UnDo calls the top undo command's UnDo and moves it to the redo stack, and ReDo
 * calls the top redo command's ReDo and moves it back. Commands subclass OperationCommand, whose
 * ReDo and UnDo hooks are empty. UniqueInstanceEdit gives a shared manager, but the public
 * constructor also allows separate histories.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

using Com.Zenvalor.Phoebe;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    #region 操作命令父类
    /// <summary>
    /// 操作命令
    /// </summary>
    public class OperationCommand
    {
        public OperationCommand(Guid guid, string sCommandName)
        {
            m_Guid = guid;
            m_CommandName = sCommandName;
        }

        /// <summary>
        /// 重做
        /// </summary>
        public virtual void ReDo()
        {
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public virtual void UnDo()
        {
        }

        private Guid m_Guid;
        private string m_CommandName;
    }
    #endregion

    #region 文件编辑操作命令子类
    /// <summary>
    /// 文件编辑操作命令
    /// </summary>
    public class EditOperationCommand : OperationCommand
    {
        public EditOperationCommand(Guid guid, string sCommandName, string sFilePath)
            : base(guid, sCommandName)
        {
            m_sFilePath = sFilePath;
        }

        /// <summary>
        /// 重做
        /// </summary>
        public override void ReDo()
        {
            base.UnDo();
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public override void UnDo()
        {
            base.UnDo();
        }

        private string m_sFilePath;
    }
    #endregion

    #region 操作命令管理器
    /// <summary>
    /// 操作命令管理
    /// </summary>
    public class OperationCommandManager
    {
        #region 构造/析构

        /// <summary>
        /// Both stacks start empty, so UnDo and ReDo do nothing until Add has been called.
        /// </summary>
        public OperationCommandManager()
        {
            m_ReDoStack = new Stack<OperationCommand>();
            m_UnDoStack = new Stack<OperationCommand>();
        }

        #endregion
        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static OperationCommandManager UniqueInstanceEdit
        {
            // The nested class's static constructor makes the runtime build the shared instance
            // only when that class is first used, which happens on the first read of this
            // property.
            get { return OperationCommandManagerCenter.uniqueInstanceEdit; }
        }

        /// <summary>
        /// 重做
        /// </summary>
        public void ReDo()
        {
            // On an empty redo stack this does nothing; a popped command goes back onto the undo
            // stack so it can be undone again.
            if (m_ReDoStack.Count > 0)
            {
                OperationCommand operationCommand = m_ReDoStack.Pop();
                operationCommand.ReDo();
                m_UnDoStack.Push(operationCommand);
            }
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public void UnDo()
        {
            // Example: after Add(A) and Add(B), the undo stack holds B above A; one UnDo calls
            // B.UnDo, leaving A on the undo stack and B on the redo stack.
            if (m_UnDoStack.Count > 0)
            {
                OperationCommand operationCommand = m_UnDoStack.Pop();
                operationCommand.UnDo();
                m_ReDoStack.Push(operationCommand);
            }
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="operationCommand">操作命令</param>
        public void Add(OperationCommand operationCommand)
        {
            // A new command makes the undone commands stale, so the redo stack is cleared.
            m_ReDoStack.Clear();
            // Add only records the command and does not call its ReDo or UnDo.
            m_UnDoStack.Push(operationCommand);
        }

        /// <summary>
        /// 单实例中心
        /// </summary>
        private class OperationCommandManagerCenter
        {
            static OperationCommandManagerCenter() { }
            internal static readonly OperationCommandManager uniqueInstanceEdit = new OperationCommandManager();
        }

        //重做栈
        private Stack<OperationCommand> m_ReDoStack;

        //回退栈
        private Stack<OperationCommand> m_UnDoStack;
    }
    #endregion
}
