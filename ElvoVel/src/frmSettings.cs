/*
 * Edits the customer ID and API key kept in the application settings. The constructor fills both
 * boxes from the saved values. OK trims both values, saves them and closes the dialog with
 * DialogResult.OK; the designer's Cancel button closes it without writing anything.
 */
using System;
using System.Windows.Forms;

namespace ElvoVel
{
    public partial class frmSettings : Form
    {
        public frmSettings()
        {
            InitializeComponent();
            txtCustomerId.Text = Properties.Settings.Default.IdCustomer;
            txtAPIKey.Text = Properties.Settings.Default.APIKey;
        }

        /// <summary>
        /// Saves both values; Cancel closes the dialog without saving.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.IdCustomer = txtCustomerId.Text.Trim();
            Properties.Settings.Default.APIKey = txtAPIKey.Text.Trim();
            Properties.Settings.Default.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
