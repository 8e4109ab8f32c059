/*
 * Holds saved login data: per user a name, two password strings and a show-password flag, and for
 * the whole list a default user name and an auto-login flag.
 */
using System.Collections.Generic;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class UserInfo
    {
        public string sUserName;
        public string sPasswdbyUser;
        public string sPasswdinReg;
        public bool bIsShowPsw;

        public UserInfo() {}
    }

    public class UsersInfo
    {
        public string sDefaultUserName;
        public bool bIsAutoLogin;
        public List<UserInfo> UserInfoList = new List<UserInfo>();

        public UsersInfo() {}
    }
}
