/*
 * Wraps the Windows Forms MessageBox so all four dialog helpers share one caption and differ only
 * in icon and buttons: information, warning, error, or a yes/no question.
 */
using System.Windows.Forms;

namespace ElvoVel.Helpers
{
    /// <summary>Class provide message box for general messages and error.</summary>
    internal class Msg
    {
        /// <summary>
        /// Title bar text used by every dialog shown here.
        /// </summary>
        private const string C_MessageCaption = "ZENTAZO Test Application";

        /// <summary>
        /// The dialog is modal, so the call returns only after the user clicks OK.
        /// </summary>
        public static void ShowMessage(string msg)
        {
            MessageBox.Show(msg, C_MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowWarningMessage(string msg)
        {
            MessageBox.Show(msg, C_MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowErrorMessage(string msg)
        {
            MessageBox.Show(msg, C_MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult AskYesNoQuestion(string msg)
        {
            // Callers compare the returned result with DialogResult.Yes to decide what to do.
            return MessageBox.Show(msg, C_MessageCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
