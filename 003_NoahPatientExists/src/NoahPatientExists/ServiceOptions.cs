/*
 * Lets a user view, test and save the lookup settings that Main reads. On load it fills the
 * controls from the executable's appSettings, using the same defaults as Main except for the
 * connection string, and enables either the database group or the remote panel to match the mode.
 * The test buttons run Program.AskLocal or Program.AskTcp with a fixed sample ID against the
 * values currently typed, before anything is saved. OK writes all five settings back to the
 * .config file, and three more buttons start helper files from the executable's own folder.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace NoahPatientExists
{
    public partial class ServiceOptions : Form
    {
        public ServiceOptions()
        {
            InitializeComponent();

        }

        private void ServiceOptions_Load(object sender, EventArgs e)
        {
            //
            // ToolTip define
            // 
            var tool = new ToolTip();
            // Tooltips appear after 1 s, stay for 5 s, reappear after 0.5 s when moving between
            // controls, and show even when the window isn't active.
            tool.AutoPopDelay = 5000;
            tool.InitialDelay = 1000;
            tool.ReshowDelay = 500;
            tool.ShowAlways = true;
            tool.SetToolTip(this.btServiceSet, "Toto nastavení je třeba aplikovat pouze na počítači, kde je umístěna serverová část programu Noah 4.");
            tool.SetToolTip(this.btNoahTest, "Toto nastavení je třeba aplikovat pouze na počítači, kde je umístěna serverová část programu Noah 4.");

            //
            // All items sets into items of form
            // 
            bool bLocal = Program.ConfigBool("NoahIsLocal", true);
            if (bLocal)
            {
                radioLocal.Checked = true;
                radioRemote.Checked = false;
            }
            else
            {
                radioLocal.Checked = false;
                radioRemote.Checked = true;
            }
            // Assigning Checked above raises the radios' CheckedChanged handlers, each of which
            // sets the sections for its own mode; this call settles the final state to the loaded
            // mode.
            EnableParts(bLocal);

            bool bCompact = Program.ConfigBool("SQLCompact", true);
            if (bCompact)
            {
                radioCompact.Checked = true;
                radioFull.Checked = false;
            }
            else
            {
                radioCompact.Checked = false;
                radioFull.Checked = true;
            }

            // Unlike Main, whose default is empty, the box is prefilled with a database file path,
            // but Main only uses that path once OK has saved it.
            String connectionString = Program.ConfigString("SQLConnectionString", "Data Source = c:\\Program Files\\Common Files\\HIMSA Shared\\NOAHDatabaseCoreSqlCompact.sdf;");
            tbConnectionString.Text = connectionString;

            int iPort = Program.ConfigInt("RemotePort", 715);
            tbPort.Text = iPort.ToString();

            String strServer = Program.ConfigString("RemoteServer", "localhost");
            tbServer.Text = strServer;

        }

        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the .config file belonging to this executable; nothing is written until
                // Save below.
                Configuration config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);

                // Each key is added when absent and updated when present, because setting Value on
                // a missing key would dereference null.
                if (config.AppSettings.Settings["NoahIsLocal"] == null)
                {
                    // Booleans are stored as "True" or "False", which ConfigBool parses back.
                    config.AppSettings.Settings.Add("NoahIsLocal", radioLocal.Checked.ToString());
                }
                else
                {
                    config.AppSettings.Settings["NoahIsLocal"].Value = radioLocal.Checked.ToString();
                }

                if (config.AppSettings.Settings["SQLCompact"] == null)
                {
                    config.AppSettings.Settings.Add("SQLCompact", radioCompact.Checked.ToString());
                }
                else
                {
                    config.AppSettings.Settings["SQLCompact"].Value = radioCompact.Checked.ToString();
                }

                if (config.AppSettings.Settings["SQLConnectionString"] == null)
                {
                    config.AppSettings.Settings.Add("SQLConnectionString", tbConnectionString.Text);
                }
                else
                {
                    config.AppSettings.Settings["SQLConnectionString"].Value = tbConnectionString.Text;
                }

                if (config.AppSettings.Settings["RemoteServer"] == null)
                {
                    config.AppSettings.Settings.Add("RemoteServer", tbServer.Text);
                }
                else
                {
                    config.AppSettings.Settings["RemoteServer"].Value = tbServer.Text;
                }

                if (config.AppSettings.Settings["RemotePort"] == null)
                {
                    // The port text is saved without checking, and a non-numeric value makes
                    // ConfigInt fall back to 715 later.
                    config.AppSettings.Settings.Add("RemotePort", tbPort.Text);
                }
                else
                {
                    config.AppSettings.Settings["RemotePort"].Value = tbPort.Text;
                }

                // ConfigurationSaveMode.Modified writes only the properties that were changed.
                config.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Nastavení se nepodařilo uložit.\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The window closes with OK even after a failed save, once its error box is dismissed.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btTestLocal_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Tests the connection string and database type currently on screen, not the saved
                // ones. Any result but -1 counts as success, 0 included, because 0 only means the
                // sample ID has no active patient.
                int iRes = Program.AskLocal("123456/789", radioCompact.Checked, tbConnectionString.Text);
                if (iRes == -1)
                {
                    System.Windows.Forms.MessageBox.Show("Čtení z databáze Noah se nezdařilo. Viz log soubor.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("OK", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Došlo k vyjimce" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The cursor is restored on every path, because both the result and any exception are
            // handled above.
            Cursor.Current = Cursors.Default;
        }

        private void testRemote_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // A non-numeric port makes Convert.ToInt32 throw, which lands in the catch below
                // rather than in AskTcp's -2 path.
                int iRes = Program.AskTcp("123456/789", Convert.ToInt32(tbPort.Text), tbServer.Text);
                // -1 here is a value the service itself returned, so its log, not the local one,
                // holds the cause; -2 comes from AskTcp when the service couldn't be reached or
                // didn't answer.
                if (iRes == -1)
                {
                    System.Windows.Forms.MessageBox.Show("Čtení z databáze Noah se nezdařilo. Viz log soubor na serveru.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (iRes == -2)
                {
                    System.Windows.Forms.MessageBox.Show("Přístup k servisu se nezdařil. Viz lokální log soubor.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("OK", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Došlo k vyjimce" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Cursor.Current = Cursors.Default;
        }

        private void radioLocal_CheckedChanged(object sender, EventArgs e)
        {
            EnableParts(true);
        }

        private void radioRemote_CheckedChanged(object sender, EventArgs e)
        {
            EnableParts(false);
        }

        /// <summary>
        /// Only one of the two sections can be edited at a time: the database group in local mode,
        /// the server and port panel in remote mode.
        /// </summary>
        private void EnableParts(bool local)
        {
            groupBox1.Enabled = local;
            panel1.Enabled = !local;
        }

        private void btServiceSet_Click(object sender, EventArgs e)
        {
            string AppName = "";
            try
            {
                // Helpers are looked up in the entry executable's folder, not the working
                // directory; GetDirectoryName gives no trailing backslash except for a drive root
                // such as C:\, hence the check before appending a file name.
                string dlName = Assembly.GetEntryAssembly().Location;
                dlName = Path.GetDirectoryName(dlName);
                if ((dlName.Length > 0) && (dlName[dlName.Length - 1] != '\\'))
                    dlName += '\\';

                Process help = new Process();
                AppName = dlName + "NoahFowlerPatients.exe";
                help.StartInfo.FileName = AppName;
                // The helper is started with one fixed argument.
                help.StartInfo.Arguments = "cokoli";

                // Start returns false when no new process was started, for example when the shell
                // hands the file to an already running program; a missing file throws instead and
                // is shown by the catch.
                if (!help.Start())
                {
                    System.Windows.Forms.MessageBox.Show("Program se nepodařilo spustit.\n" + dlName, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Došlo k vyjimce: " + ex.Message + "\n" + AppName, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btNavody_Click(object sender, EventArgs e)
        {
            string AppName = "";
            try
            {
                string dlName = Assembly.GetEntryAssembly().Location;
                dlName = Path.GetDirectoryName(dlName);
                if ((dlName.Length > 0) && (dlName[dlName.Length - 1] != '\\'))
                    dlName += '\\';

                Process help = new Process();
                AppName = dlName + "napovedanoah.htm";
                // With the default shell execution, the .htm file opens in whatever program is
                // registered for it.
                help.StartInfo.FileName = AppName;
                help.StartInfo.Arguments = "";

                if (!help.Start())
                {
                    System.Windows.Forms.MessageBox.Show("Program se nepodařilo spustit.\n" + dlName, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Došlo k vyjimce: " + ex.Message + "\n" + AppName, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btNoahTest_Click(object sender, EventArgs e)
        {
            string AppName = "";
            try
            {
                string dlName = Assembly.GetEntryAssembly().Location;
                dlName = Path.GetDirectoryName(dlName);
                if ((dlName.Length > 0) && (dlName[dlName.Length - 1] != '\\'))
                    dlName += '\\';

                Process help = new Process();
                // Same launch pattern as btServiceSet_Click, without arguments.
                AppName = dlName + "FowlerToNoahCompatibilityChecker.exe";
                help.StartInfo.FileName = AppName;
                help.StartInfo.Arguments = "";

                if (!help.Start())
                {
                    System.Windows.Forms.MessageBox.Show("Program se nepodařilo spustit.\n" + dlName, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Došlo k vyjimce: " + ex.Message + "\n" + AppName, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
