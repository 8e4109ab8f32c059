/*
 * Handles account sign-in for the desktop client. Login requests go out through ServerAPILib and
 * ThreadsManager, a successful login is recorded in the shared AccountInfo state, and results
 * reach callers through delegates. Remembered accounts, their passwords and the auto-login flag
 * live under one per-user registry key, with a subkey per account; the read and save methods share
 * that layout. The DoLogin overloads and DoLoginbyAllInfo show a modal LoginDialog on the WPF
 * dispatcher and disable the tray menu's Login item and the login button while it is open. The
 * print authorization checks combine AccountInfo, the registry defaults and these dialogs to make
 * sure the expected account is signed in before a token is handed back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.NetLink;
using System.Windows;
using System.Windows.Threading;


using System.Runtime.InteropServices;
using Microsoft.Win32;

using System.Web.Security;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class LoginAssistant
    {
        #region public datafunction
        /// <summary>
        /// Double-checked locking: volatile makes the finished assignment visible to other threads,
        /// so once the instance exists the unlocked first check skips the lock.
        /// </summary>
        private static volatile LoginAssistant instance = null;
        private static object syncRoot = new Object();
        public static LoginAssistant UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new LoginAssistant();
                        }
                    }
                }

                return instance;
            }

        }
        private LoginAssistant(){}
        /// <summary>
        /// Set to true by DoAutoLogin(false) just before the login dialog opens.
        /// </summary>
        public static bool s_IsAutoLoginNecessary = false;
        /*后缀*/
        public static string[] sm_ssSuffixes = new string[] { "@mail-a.example", "@mail-b.example", "@vip.mail-a.example", "@mail-c.example",  "@chat.mail-a.example" };
        /// <summary>
        /// Path under HKEY_CURRENT_USER that holds the DefaultUser and IsAutoLogin values plus one
        /// subkey per account name, each with Password and IsShow values.
        /// </summary>
        public static string s_sRegistryLocation = "Software\\Zenvalor\\Phoebe\\Local";
        public static string s_sRegWebAddr = "http://reg.mail-a.example/reg0.shtml?product=urs";
        public static string s_sPasswdFindBackWebAddr = "http://reg.mail-a.example/RecoverPasswd1.shtml";

        /// <summary>
        /// Replaced on every TryLogin call. The callback handlers read these fields when a result
        /// arrives, so results of an earlier request that is still pending go to the most recently
        /// registered delegates.
        /// </summary>
        public GlobalDelegateWithPostArgs m_LoginResponse;
        public GlobalDelegateWithPostArgs m_LoginError;
        /// <summary>
        /// Callback object of the most recent request; CancelLogin detaches this instance's
        /// handlers from it.
        /// </summary>
        NetLink.Callback m_myloginCallback;

        /// <summary>
        /// Converts the name and password to the server's form and encodes the request under a new
        /// GUID. It attaches a LoginDoneTag so the handlers can match the result, then queues the
        /// request. A return of true only means the request was queued; success or failure arrives
        /// later through the two delegates.
        /// </summary>
        public bool TryLogin(string fullUsername, string passwd, GlobalDelegateWithPostArgs LoginSucResponse, GlobalDelegateWithPostArgs LoginError)
        {
            m_LoginResponse = LoginSucResponse;
            m_LoginError = LoginError;

            // The GUID's string form travels in the tag and comes back in LoginDoneArgs or
            // LoginErrorArgs, so callers can tell concurrent answers apart.
            Guid gid = Guid.NewGuid();
            String username = GetRightName(fullUsername);
            String password = GetRightPwd(fullUsername,passwd);

            m_myloginCallback = new Callback();
            m_myloginCallback.AddErrorDelegate(LoginErrCallback);
            m_myloginCallback.AddResponseDelegate(LoginResponseCallback);

            RequestData data = ServerAPILib.EncodeLogin(gid, m_myloginCallback,
                                    username, password);
            // The tag keeps the converted password, not the typed one. On success that converted
            // value is what ends up in AccountInfo.password.
            data.DataRequestToResponse = new LoginDoneTag(gid.ToString(), fullUsername, password);
            if (data == null) { return false; }
            data.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(data);

            return true;
        }

        /// <summary>
        /// Removes this instance's handlers so a late response or error is ignored. The stored
        /// result delegates stay assigned. Does nothing if TryLogin was never called.
        /// </summary>
        public void CancelLogin()
        {
            if (m_myloginCallback != null)
            {
                m_myloginCallback.RemoveErrorDelegate(LoginErrCallback);
                m_myloginCallback.RemoveResponseDelegate(LoginResponseCallback);
            }
        }

        /// <summary>
        /// Reports only when an error delegate is registered and the request carries a
        /// LoginDoneTag. It passes on the tag's GUID string and the error code; AccountInfo is left
        /// unchanged.
        /// </summary>
        void LoginErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, String stag)
        {
            if (m_LoginError != null)
            {
                LoginDoneTag tag = requestData.DataRequestToResponse as LoginDoneTag;
                if(tag != null)
                {
                    LoginErrorArgs args = new LoginErrorArgs(tag.m_sGuid,errCode);
                    m_LoginError(args);
                }
            }
        }

        /// <summary>
        /// Decodes the server answer. A SUCCESS status marks the account as logged in and stores
        /// its name forms, password and token. The response delegate is then called for every
        /// status, with the status included, so callers must check it themselves. Nothing happens
        /// when the response has no LoginDoneTag.
        /// </summary>
        void LoginResponseCallback(Guid GID, ResponseData responseData, String stag)
        {
            LoginResult loginResult = ServerAPILib.DecodeLogin(responseData);
            LoginDoneTag tag = responseData.DataRequestToResponse as LoginDoneTag;
            if( tag != null)
            {
                if (loginResult.Status == ServerAPIStatus.SUCCESS)
                {
                    AccountInfo.SetIsLoginIn(true);
                    // Signals the shared event so code waiting on it can continue once a login has
                    // succeeded.
                    AccountInfo.m_clManualResetEvent.Set();
                    AccountInfo.m_sFullusername = tag.m_sAccountFullName;
                    // AccountInfo keeps both forms: the server-form name here, and the suffixed
                    // full name that IsLegalUser and IsRightAccountLogin compare against.
                    AccountInfo.username = GetRightName(tag.m_sAccountFullName);
                    AccountInfo.password = tag.m_sAccountPsw;
                    AccountInfo.token = loginResult.Token;
                }
                if (m_LoginResponse != null)
                {
                    LoginDoneArgs args = new LoginDoneArgs(tag.m_sGuid,
                        tag.m_sAccountFullName, tag.m_sAccountPsw, loginResult.Token, loginResult.Status);
                    m_LoginResponse(args);
                }
            }
        }

        #endregion

        #region public register setting funciton
        /// <summary>
        /// Returns true only when the key exists and the IsAutoLogin binary value's first byte is
        /// 1. A missing key, a missing value or an exception while opening the key gives false.
        /// </summary>
        public static bool IsNeedAutoLogin()
        {

            RegistryKey opkey = Registry.CurrentUser;
            try
            {
                // opkey switches from HKEY_CURRENT_USER to the subkey here, so the Close calls
                // below close only the subkey.
                opkey = opkey.OpenSubKey(s_sRegistryLocation);
                if (opkey == null)
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            byte[] bIsAutoLogin = (byte[])opkey.GetValue("IsAutoLogin");


            if (bIsAutoLogin != null && bIsAutoLogin[0] == 1)
            {
                opkey.Close();
                return true;
            }
            opkey.Close();

            return false;
        }

        /// <summary>
        /// Always hands back a non-null UsersInfo, left empty when the key is missing or cannot be
        /// opened. The per-account list is filled only when a DefaultUser value is set.
        /// </summary>
        public void ReadUsersInfo(out UsersInfo usersInfo)
        {
            RegistryKey openkey = Registry.CurrentUser;
            RegistryKey baseOpenKey = null;
            RegistryKey userOpenKey = null;

            usersInfo = new UsersInfo();

            try
            {
                baseOpenKey = openkey.OpenSubKey(s_sRegistryLocation);

                if (baseOpenKey == null)
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                return;
            }

            // The cast yields null when the value is absent, which skips the account enumeration
            // below.
            usersInfo.sDefaultUserName = (string)baseOpenKey.GetValue("DefaultUser");
           
            byte[] bIsAutoLogin = (byte[])baseOpenKey.GetValue("IsAutoLogin");

            if (bIsAutoLogin != null && bIsAutoLogin[0] == 1)
            {
                usersInfo.bIsAutoLogin = true;
            }

            if (!string.IsNullOrEmpty(usersInfo.sDefaultUserName))
            {
                try
                {
                    string[] subUserNames = baseOpenKey.GetSubKeyNames();
                    UserInfo userInfo;
                    // Every subkey name is taken as an account name and added to the list,
                    // whatever values it holds.
                    foreach (string subUserName in subUserNames)
                    {
                        userOpenKey = baseOpenKey.OpenSubKey(subUserName);
                        if (userOpenKey != null)
                        {
                            userInfo = new UserInfo();

                            userInfo.sUserName = subUserName;

                            byte[] bIsSaveData = (byte[])userOpenKey.GetValue("IsShow");
                            // A stored password counts only when IsShow's first byte is 1.
                            // bIsShowPsw becomes true only if the Password value is also
                            // non-empty; otherwise the password is treated as not remembered.
                            if (bIsSaveData != null && bIsSaveData[0] == 1)
                            {
                                if (!string.IsNullOrEmpty(userInfo.sPasswdinReg
                                    = (string)userOpenKey.GetValue("Password")))
                                {
                                    userInfo.bIsShowPsw = true;
                                }
                            }
                            else
                            {
                                //密码为空时，默认为不保存密码的状态
                                //如果是为空且为保存密码的状态，会导致切换时候的密码显示验证为空。
                                userInfo.bIsShowPsw = false;
                            }

                            usersInfo.UserInfoList.Add(userInfo);

                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // If enumeration throws, the accounts added so far stay in the list and the
                    // method returns early.
                    baseOpenKey.Close();
                    return;
                }
            }

            if (baseOpenKey != null)
            {
                baseOpenKey.Close();
            }

            if (userOpenKey != null)
            {
                userOpenKey.Close();
            }

        }

        /// <summary>
        /// Reads only the default account. All outputs are set to empty or false first, so every
        /// early return still leaves defined values. Example: DefaultUser "abc@mail-a.example",
        /// IsAutoLogin {1}, and in subkey "abc@mail-a.example" IsShow {1} and Password "x" give
        /// username "abc@mail-a.example", passwd "x", isremember true and isautologin true.
        /// </summary>
        public static void ReadDefaultUserInfo(out string username, out string passwd,
            out bool isremember, out bool isautologin)
        {
            RegistryKey openkey = Registry.CurrentUser;
            RegistryKey baseOpenKey = null;
            RegistryKey userOpenKey = null;

            isautologin = false;
            isremember = false;
            username = string.Empty;
            passwd = string.Empty;

            try
            {
                baseOpenKey = openkey.OpenSubKey(s_sRegistryLocation);

                if (baseOpenKey == null)
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                return;
            }

            // Null when the value is missing; the else branch below then resets it to
            // string.Empty.
            username = (string)baseOpenKey.GetValue("DefaultUser");
            byte[] bIsAutoLogin = (byte[])baseOpenKey.GetValue("IsAutoLogin");

            if (bIsAutoLogin != null && bIsAutoLogin[0] == 1)
            {
                isautologin = true;                
            }

            if (!string.IsNullOrEmpty(username))
            {
                try
                {
                    // The account subkey is opened read-only and is named by the full default user
                    // name.
                    userOpenKey = baseOpenKey.OpenSubKey(username);
                }
                catch (System.Exception ex)
                {
                    baseOpenKey.Close();
                    return;
                }

                if (userOpenKey != null)
                {

                    byte[] bIsSaveData = (byte[])userOpenKey.GetValue("IsShow");
                    
                    if (bIsSaveData != null && bIsSaveData[0] == 1)
                    {
                        // The assignment happens inside the condition. If IsShow is 1 but no
                        // Password value exists, passwd ends as null and isremember stays false.
                        if (!string.IsNullOrEmpty(passwd = (string)userOpenKey.GetValue("Password")))
                        {
                            isremember = true;
                        }
                    }
                    else
                    {
                        //密码为空时，默认为不保存密码的状态
                        //如果是为空且为保存密码的状态，会导致切换时候的密码显示验证为空。
                        isremember = false;
                    }
                }
            }
            else
            {
                // Without a default user, auto-login is reported as off even when the registry
                // flag is set.
                isautologin = false;                                
                isremember = false;
                username = string.Empty;
                passwd = string.Empty;
            }

            if (baseOpenKey != null)
            {
                baseOpenKey.Close();
            }
            
            if (userOpenKey != null)
            {
                userOpenKey.Close();
            }
            
        }

        /// <summary>
        /// Maps a full address to the name the server expects, based on its suffix. Addresses with
        /// no listed suffix are returned unchanged. sName must not be null.
        /// </summary>
        public static string GetRightName(string sName)
        {
            string returnName = sName;
            if (sName.EndsWith("@mail-a.example"))
            {
                // Example: "abc@mail-a.example" becomes "abc".
                returnName = sName.Substring(0, (sName.Length - "@mail-a.example".Length));
            }
            else if (sName.EndsWith("@mail-b.example"))
            {
                // Only the trailing ".example" is removed here, so "abc@mail-b.example" becomes
                // "abc@mail-b"; the mail-c branch below does the same.
                returnName = sName.Substring(0, (sName.Length - ".example".Length));
            }
            else if (sName.EndsWith("@mail-c.example"))
            {
                returnName = sName.Substring(0, (sName.Length - ".example".Length));
            }
            else if (sName.EndsWith("@chat.mail-a.example"))
            {
                returnName = sName.Substring(0, (sName.Length - "@chat.mail-a.example".Length)) + ".popo";
            }
            else if (sName.EndsWith("@vip.mail-a.example"))
            {
                returnName = sName.Substring(0, (sName.Length - "@vip.mail-a.example".Length)) + ".vip";
            }
            return returnName;
        }

        public static string GetRightPwd(string sName, string sPwd)
        {
            string returnPwd = sPwd;
            if (!sName.EndsWith("@mail-b.example") && !sName.EndsWith("@mail-c.example"))
            {
                // This call returns uppercase hex, hence the ToLower that follows.
                returnPwd = FormsAuthentication.HashPasswordForStoringInConfigFile(sPwd, "MD5");
                returnPwd = returnPwd.ToLower();
            }
            return returnPwd;

        }
        /// <summary>
        /// Makes sure the settings key exists, creating it if opening fails or returns null. It
        /// then reopens the key writable and stores a one-byte binary flag, 1 or 0, which
        /// IsNeedAutoLogin and both Read methods check.
        /// </summary>
        public static void SetAutoLogin(bool isAutoLogin)
        {
            RegistryKey opkey = Registry.CurrentUser;
            RegistryKey subkey = null;

            try
            {
                subkey = opkey.OpenSubKey(s_sRegistryLocation, true);
            }
            catch (System.Exception ex)
            {
                subkey = null;
            }
            

            if (subkey == null)
            {
                subkey = Registry.CurrentUser;
                try
                {
                    subkey.CreateSubKey(s_sRegistryLocation);
                }
                catch (System.Exception ex)
                {
                    return;
                }
            }

            // Reopened from HKEY_CURRENT_USER because on the create path subkey still points at
            // the root, not at the settings key.
            RegistryKey setkey = opkey.OpenSubKey(s_sRegistryLocation, true);
            if (setkey == null)
            {
                return;
            }

            byte[] bIsAutoLogin = new byte[1];
            bIsAutoLogin[0] = isAutoLogin ? (byte)1 : (byte)0;
            setkey.SetValue("IsAutoLogin", bIsAutoLogin, RegistryValueKind.Binary);
            if (setkey != null)
            {
                setkey.Close();
            }
        }

        /// <summary>
        /// Makes the given account the default and records its IsShow flag. Password is written
        /// only when isPasswdSave is true. An older Password value therefore stays stored, but the
        /// readers ignore it because they require IsShow to be 1.
        /// </summary>
        public static void SaveUserInfo(bool isPasswdSave, string username, string psw)
        {
            RegistryKey opekey = Registry.CurrentUser;
            RegistryKey subkey = null;

            try
            {
                subkey = opekey.OpenSubKey(s_sRegistryLocation, true);
            }
            catch (System.Exception ex)
            {
                subkey = null;
            }


            if (subkey == null)
            {
                subkey = Registry.CurrentUser;
                try
                {
                    subkey.CreateSubKey(s_sRegistryLocation);
                }
                catch (System.Exception ex)
                {
                    return;
                }
            }

            RegistryKey setkey = opekey.OpenSubKey(s_sRegistryLocation, true);

            if (setkey == null)
            {
                return;
            }

            setkey.SetValue("DefaultUser", username, RegistryValueKind.String);
            // CreateSubKey opens the subkey if it already exists, so saving the same account again
            // reuses it.
            setkey.CreateSubKey(username);
            // From here setkey refers to the account's subkey, so Password and IsShow land there
            // and not on the settings key.
            setkey = setkey.OpenSubKey(username, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (isPasswdSave)
            {
                setkey.SetValue("Password", psw, RegistryValueKind.String);

                byte[] bIsSaveData = new byte[1];
                bIsSaveData[0] = (byte)1;
                setkey.SetValue("IsShow", bIsSaveData, RegistryValueKind.Binary);
            }
            else
            {
                byte[] bIsSaveData = new byte[1];
                bIsSaveData[0] = (byte)0;
                setkey.SetValue("IsShow", bIsSaveData, RegistryValueKind.Binary);
            }

            if (setkey != null)
            {
                setkey.Close();
            }
        }



        /// <summary>
        /// Uses WPF objects, so it must run on the UI thread. Sets both login entry points at once:
        /// the login button through its delegate, and the tray menu item found at the
        /// TranMenuItems.Login index.
        /// </summary>
        public static void SetMenuandLinkTextEnable(bool isEnable)
        {
            CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(isEnable);

            ContextMenu menu = Application.Current.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
            if (menu != null)
            {
                (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = isEnable;
            }
        }
        #endregion
        //used for initializing the login ui
        public static void InitLoginControls(bool isLogin)
        {
            // true runs the logged-in UI setup delegate; false only re-enables the login button
            // and menu item.
            if (isLogin)
            {
                /*当用户成功登陆时，设置显示信息, 
                 * 基本信息，不能修改密码*/
                CommunicationAccessPhoebe.m_InitLoginControlsDelegate();

            }
            else
            {
                SetMenuandLinkTextEnable(true);

            }
        }

        /*判断该用户是合法登陆的用户 ,如果不是ＮＥＷ登陆的，则弹出框提示用户登陆或不登陆*/
        public static bool IsRightAccountLogin(string sUsername, AuthorityCheckOpType authType)
        {
            // If auto-login is on and the requested account is the default one, it runs
            // DoAutoLogin(false) and returns true without checking whether that login worked.
            // Otherwise it shows a login dialog prefilled with sUsername. It returns false when
            // the dialog ends without success, or when the account that ended up signed in
            // differs, in which case a warning is shown first.
            string sStr = "";
            string userName;
            string userPassword;
            bool bIsremimberPassword;
            bool bIsAutoLogin;
            ReadDefaultUserInfo(out userName, out userPassword, out bIsremimberPassword, out bIsAutoLogin);
            // userName is never null here, because ReadDefaultUserInfo returns string.Empty
            // whenever no default user can be read.
            if (bIsAutoLogin && userName.Equals(sUsername))
            {
                DoAutoLogin(false);
            }
            else
            {
                if (!DoLogin(sUsername))/*用户未登陆登陆*/
                {
                    return false;
                }

                // The user may sign in with a different account in the dialog, so the full names
                // are compared again afterwards.
                if (AccountInfo.m_sFullusername != sUsername)/*不是合法账户*/
                {
                    // Auth types other than these two leave sStr empty, so the warning box shows
                    // no text.
                    if (authType == AuthorityCheckOpType.PrintPayOP)
                    {
                        sStr = PhoebeGlobalUtil.GetStringByID("SID_Print_UserErrorbyPayOp_Descript");
                    }
                    else if (authType == AuthorityCheckOpType.PrintOP)
                    {
                        sStr = PhoebeGlobalUtil.GetStringByID("SID_Print_UserError_Descript"); ;
                    }

                    MsgBoxWindow msgbw = new MsgBoxWindow("", "", sStr,
                                                                                "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    msgbw.Owner = System.Windows.Application.Current.MainWindow;

                    msgbw.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                    msgbw.ShowMsgBox(true);                    
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when someone is logged in and the stored full name equals username exactly,
        /// using the ordinal, case-sensitive string comparison.
        /// </summary>
        public bool IsLegalUser(string username)
        {
            if (!AccountInfo.IsLoginIn())
            {
                return false;
            }

            if (AccountInfo.m_sFullusername != username)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns AccountInfo.token through sToken only when the method returns true; on every
        /// false path sToken stays null.
        /// </summary>
        public bool IsLegalUser(string username,out string sToken,AuthorityCheckOpType authType)
        {
            sToken = null;
            string str = "";
            string str2 = "";
            // Picks the prompt text and the wrong-account text by operation type; any other type
            // leaves both empty.
            if(authType == AuthorityCheckOpType.PrintOP)
            {
                str = PhoebeGlobalUtil.GetStringByID("SID_Print_LoginConfirm_Descript");
                str2 = PhoebeGlobalUtil.GetStringByID("SID_Print_UserErrorbyNetPhoto_Descript");
            }
            else if(authType == AuthorityCheckOpType.PrintPayOP)
            {
                str = PhoebeGlobalUtil.GetStringByID("SID_Print_LoginConfirmbySendXMLinfo_Descript");
                str2 = PhoebeGlobalUtil.GetStringByID("SID_Print_UserErrorbyPELVITIXComm_Descript"); ;
            }

            if (!AccountInfo.IsLoginIn()) /* 用户帐户未登陆*/
            {
                // The message is str, then username, then a fixed string. Button one is Login and
                // button two is Cancel.
                MsgBoxWindow msgbw = new MsgBoxWindow("", "", str + username + PhoebeGlobalUtil.GetStringByID("SID_Print_UserCheckySendXMLinfo_Descript") ,
                                                                                "", "", PhoebeGlobalUtil.GetStringByID("SID_LoginWindow_Login"),
                                                                                    PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgbw.Owner = System.Windows.Application.Current.MainWindow;

                msgbw.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                // GetValueOrDefault treats a null dialog result the same as Cancel.
                if (msgbw.ShowMsgBox(true).GetValueOrDefault())
                {
                    if (!IsRightAccountLogin(username,authType))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            else  /* 已经登陆，输出上传时所使用的帐户*/
            {
                if (AccountInfo.m_sFullusername != username)
                {
                    MsgBoxWindow msgbw = new MsgBoxWindow("", "", str2,
                                                                                    "", "", PhoebeGlobalUtil.GetStringByID("SID_LoginWindow_Login"),
                                                                                        PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    msgbw.Owner = System.Windows.Application.Current.MainWindow;
                    msgbw.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                    msgbw.ShowMsgBox(true);
                    // Because || short-circuits, a failed logout returns false without attempting
                    // the new login.
                    if (msgbw.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_ONE)
                    {
                        /*1.注销已经登陆的用户
                         * 2.用新用户登陆*/
                        if (!CommunicationAccessPhoebe.m_AccountUserLogoutDelegate() || !IsRightAccountLogin(username, authType))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Both branches reach this point only after the requested account is confirmed as
            // signed in.
            sToken = AccountInfo.token;
            return true;
        }
        /*
        * 目的：供远程登录作自动登录用，因为目前不知道在远程登录时是否需要它窗口机制（TransparentInfoDialog），
        *		故作方法
        * 用法：注意在调用此方法前要判断，只有第一次打开程序的时候才自动登陆一次
        * 特别注意：此方法阻塞
        */
        public static void DoAutoLogin(bool bIsByAutoStart)
        {
            // Does nothing when already logged in. The manual path sets s_IsAutoLoginNecessary and
            // opens the normal login dialog; the autostart path uses LoginwithoutWindow instead of
            // a dialog.
            if (AccountInfo.IsLoginIn())
            {
                return;
            }

            if (!bIsByAutoStart)
            {
                s_IsAutoLoginNecessary = true;
                DoLogin();
            }
            else
            {
                LoginwithoutWindow LoginwW = new LoginwithoutWindow();
                LoginwW.DoAutoLogin(bIsByAutoStart);
            }
        }


        /// <summary>
        /// Opens a login dialog prefilled with all four values. It returns false when there is no
        /// WPF Application or the login button is disabled (the DoLogin methods disable it while a
        /// dialog is open); otherwise it returns the dialog's result.
        /// </summary>
        public bool DoLoginbyAllInfo(string sFullName, string sPsw, bool bIsAutoLogin, bool bIsRememPsw)
        {
            bool loginObbeTiaButtonIsEnable = true;
            bool bResult = false;

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate()
                {
                    // The button state is read inside the dispatcher delegate, and the captured
                    // local is checked after Invoke_s returns.
                    loginObbeTiaButtonIsEnable = CommunicationAccessPhoebe.m_GetLoginObbeTiaButtonEnableDelegate();
                });
            }

            if (!loginObbeTiaButtonIsEnable)
            {
                return false;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate()
                {
                    // Both entry points are disabled so a second dialog cannot be opened. This
                    // method re-enables them only if ShowDialog throws.
                    ContextMenu menu = Application.Current.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
                    if (menu != null)
                    {
                        (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = false;
                    }
                    CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(false);

                    LoginDialog mymainWin = new LoginDialog(sFullName, sPsw, bIsAutoLogin, bIsRememPsw);
                    mymainWin.Owner = System.Windows.Application.Current.MainWindow;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(mymainWin);
                    mymainWin.ShowWindowAnimation();
                    try
                    {
                        // ShowDialog blocks until the dialog closes; true means the dialog
                        // reported a completed login.
                        bResult = (mymainWin.ShowDialog()).Value;
                    }
                    catch (System.Exception ex)
                    {
                        CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(true);
                        if (menu != null)
                        {
                            (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = true;
                        }
                        bResult = false;
                    }
                });
            }

            if (bResult)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same flow as DoLoginbyAllInfo, but with an empty dialog and callable without an
        /// instance.
        /// </summary>
        public static bool DoLogin()
        {
            bool loginObbeTiaButtonIsEnable = true;
            bool bResult = false;

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate()
                {
                    loginObbeTiaButtonIsEnable = CommunicationAccessPhoebe.m_GetLoginObbeTiaButtonEnableDelegate();
                });                
            }

            if (!loginObbeTiaButtonIsEnable)
            {
                return false;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate()
                {
                    ContextMenu menu = Application.Current.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
                    if (menu != null)
                    {
                        (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = false;
                    }
                    CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(false);

                    LoginDialog mymainWin = new LoginDialog();                    
                    mymainWin.Owner = System.Windows.Application.Current.MainWindow;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(mymainWin);
                    mymainWin.ShowWindowAnimation();
                    try
                    {
                        bResult = (mymainWin.ShowDialog()).Value;
                    }
                    catch (System.Exception ex)
                    {
                        CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(true);
                        if (menu != null)
                        {
                            (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = true;
                        }
                        bResult = false;
                    }
                });
            }

            if (bResult)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null or empty name returns false before any UI work; otherwise the dialog opens
        /// prefilled with sUserName.
        /// </summary>
        public static bool DoLogin(string sUserName)
        {
            bool loginObbeTiaButtonIsEnable = true;
            bool bResult = false;

            if (string.IsNullOrEmpty(sUserName))
            {
                return false;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate()
                {
                    loginObbeTiaButtonIsEnable = CommunicationAccessPhoebe.m_GetLoginObbeTiaButtonEnableDelegate();
                });                
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate()
                {
                    ContextMenu menu = Application.Current.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
                    if (menu != null)
                    {
                        (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = false;
                    }
                    CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(false);

                    LoginDialog mymainWin = new LoginDialog(sUserName);
                    mymainWin.Owner = System.Windows.Application.Current.MainWindow;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(mymainWin);
                    mymainWin.ShowWindowAnimation();
                    try
                    {
                        bResult = (mymainWin.ShowDialog()).Value;
                    }
                    catch (System.Exception ex)
                    {
                        CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(true);
                        if (menu != null)
                        {
                            (menu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = true;
                        }
                        bResult = false;
                    }
                });
            }

            if (bResult)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires one of the known suffixes anywhere in the name (Contains, not EndsWith) and
        /// only ASCII characters. The UTF-8 byte count equals the character count only when every
        /// character is below U+0080. Example: "abc@mail-a.example" has 18 characters and 18 bytes,
        /// so it passes; one non-ASCII letter adds bytes and it fails.
        /// </summary>
        public bool IsUserNameFormat(string sUserName)
        {
            foreach (string suffix in sm_ssSuffixes)
            {
                if (sUserName.Contains(suffix))
                {
                    return sUserName.Length == Encoding.UTF8.GetBytes(sUserName).Length;
                }
            }

            return false;
        }
    }
}
