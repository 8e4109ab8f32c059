/*
 * Carries the dropped paths, an integer interface type and the target list view name to the search
 * threads, which receive it as their thread start object.
 */
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 从外面拖文件调用该类，
    /// </summary>

    public class NEDragFileFromOutsideParam
    {
        // 文件路径
        string[] m_filespath;
        // 接口类型，暂时不用 (单曝片使用)
        int m_interfaceType ;
        // listview的名字
        string m_listviewname;
        public string Listviewname
        {
            get { return m_listviewname; }
            set { m_listviewname = value; }
        }

        public string[] Filespath
        {
            get { return m_filespath; }
            set { m_filespath = value; }
        }

        public int InterfaceType
        {
            get { return m_interfaceType; }
            set { m_interfaceType = value; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public NEDragFileFromOutsideParam(string[] files, int interfacetype, string name)
        {
            // Stores the caller's array reference without copying it, so later changes to that
            // array are seen by the thread.
            m_filespath = files;
            m_interfaceType = interfacetype;
            m_listviewname = name;
        }
    }
}
