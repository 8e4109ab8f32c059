/*
 * The dialog trims the typed name, refuses an empty one with a tip at the text box, and otherwise
 * wraps it in AccountAgrs for m_AddAccountDelegate. Enter in the box runs the same path as OK, and
 * Cancel only sets DialogResult to false.
 */
using System.Windows;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 添加关注的帐号
    /// </summary>
    public class AccountAgrs : DelegateBasePostArgs
    {
        public string m_sAccountName;

        public AccountAgrs(string sAccountName)
        {
            m_sAccountName = sAccountName;
        }
    }

    /// <summary>
    /// Asks for the account to follow and hands it to m_AddAccountDelegate; the caller closes the
    /// window (DialogResult) once the friend is added.
    /// </summary>
    public partial class AddConcernWindow : AnimationWindow
    {
        public GlobalDelegateWithPostArgs m_AddAccountDelegate = null;

        public AddConcernWindow()
        {
            InitializeComponent();
            OKBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
            AccountNameTextBox.Focus();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Trimming makes a name of only spaces count as empty: "  " becomes "" and shows the
            // tip instead of being passed on.
            string sAccountName = AccountNameTextBox.Text.Trim();
            if (string.IsNullOrEmpty(sAccountName))
            {
                AccountNameTextBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_EmptyUsername"), AccountNameTextBox);
                return;
            }
            // With no delegate set, OK does nothing and the window stays open.
            if (m_AddAccountDelegate != null)
            {
                m_AddAccountDelegate(new AccountAgrs(sAccountName));
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void AccountNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OKBtn_Click(sender, e);
            }
        }
    }
}
