namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// The default-username mode is pinned to 0; the two later members take the next values in
    /// order.
    /// </summary>
    public enum ShowLoginType
    {
        BYDEFAULTUSERNAME = 0,  // 自动登陆  systemdata.xml 中常保持密码
        BYDEFUALTALLINFO,  // 缺省空 继续登录只有一次 systemdata.xml 中非常保持密码
        NORMAL    // 正常登录
    }
}
