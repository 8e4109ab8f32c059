using System;
using System.Threading;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Xunit;

namespace Phoebe.Tests
{
    /// <summary>
    /// The account jobs of 001 against the stand-in, started at the call the log-in dialog makes.
    /// </summary>
    [Collection("Network")]
    public class CommunicationTests
    {
        public CommunicationTests(NetworkFixture fixture)
        {
        }

        /// <summary>
        /// Logs in as the dialog does and returns what its response callback was handed.
        /// </summary>
        internal static LoginDoneArgs Login(string sFullName, string sPassword)
        {
            LoginDoneArgs done = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            Assert.True(LoginAssistant.UniqueInstance.TryLogin(sFullName, sPassword,
                delegate (DelegateBasePostArgs args) { done = args as LoginDoneArgs; answered.Set(); },
                delegate (DelegateBasePostArgs args) { answered.Set(); }));
            Assert.True(answered.WaitOne(30000), "no answer");
            Assert.NotNull(done);
            return done;
        }

        [Fact]
        public void SyncUpkeep_StartedAgainWhileRunning_TheNewOneRuns()
        {
            // A sync start hands its album state upkeep to BeginSynMaintain while the last one
            // may still run; that one is stopped and the new one started.
            ManualResetEvent second = new ManualResetEvent(false);
            Assert.True(CommunicationUtil.BeginSynMaintain(delegate { Thread.Sleep(60000); }));
            Thread.Sleep(200);
            Assert.True(CommunicationUtil.BeginSynMaintain(delegate { second.Set(); }));
            Assert.True(second.WaitOne(10000));
        }

        [Fact]
        public void Login_RightPasswordFillsTheAccount_WrongIsRefusedWithTheStatusTheDialogShows()
        {
            AccountInfo.CleanAll();
            LoginDoneArgs done = Login("alice@mail-a.example", "secret");

            Assert.Equal(ServerAPIStatus.SUCCESS, done.m_status);
            Assert.True(AccountInfo.IsLoginIn());
            Assert.Equal("alice", AccountInfo.username);
            Assert.Equal("alice@mail-a.example", AccountInfo.m_sFullusername);
            Assert.False(string.IsNullOrEmpty(AccountInfo.token));
            Assert.Equal(done.m_sToken, AccountInfo.token);

            done = Login("alice@mail-a.example", "wrong");
            // LoginDialog.LoginServerError shows the wrong-password tip for 460.
            Assert.Equal((ServerAPIStatus)460, done.m_status);
            Assert.True(string.IsNullOrEmpty(done.m_sToken));
        }

        [Fact]
        public void Logout_TokenRefusedAndNoUserLeft()
        {
            AccountInfo.CleanAll();
            Login("alice@mail-a.example", "secret");
            string sToken = AccountInfo.token;

            // The account's part of the net album header's log out.
            ManualResetEvent loggedOut = new ManualResetEvent(false);
            Callback logout = new Callback();
            logout.AddResponseDelegate(delegate (Guid gid, ResponseData response, string tag) { loggedOut.Set(); });
            AccountProcess.Logout(Guid.NewGuid(), logout);
            AccountInfo.CleanAll();
            AccountInfo.SetIsLoginIn(false);
            Assert.True(loggedOut.WaitOne(30000), "no answer");

            Assert.False(AccountInfo.IsLoginIn());
            Assert.True(string.IsNullOrEmpty(AccountInfo.m_sFullusername));
            Assert.True(string.IsNullOrEmpty(AccountInfo.username));
            Assert.True(string.IsNullOrEmpty(AccountInfo.token));

            // The old token no longer opens the account.
            GetSpaceUseInfoResult space = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            Callback spaceCallback = new Callback();
            spaceCallback.AddResponseDelegate(delegate (Guid gid, ResponseData response, string tag)
            {
                space = ServerAPILib.DecodeGetSapceUseInfo(response);
                answered.Set();
            });
            RequestData request = ServerAPILib.EncodeGetSpaceUseInfo(Guid.NewGuid(), spaceCallback, "alice", sToken);
            request.ResponseUsingFile = false;
            Com.Zenvalor.Phoebe.ThreadsManager.ThreadsManager.OtherAPI(request);
            Assert.True(answered.WaitOne(30000), "no answer");
            Assert.Equal(ServerAPIStatus.SessionError, space.Status);
        }
    }
}
