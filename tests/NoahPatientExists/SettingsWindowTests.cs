/*
 * Shows the settings form inside the test process and checks that its controls reflect the loaded
 * settings: remote and full-server options selected, and the connection string, server and port
 * text filled in. Checking the local option then swaps which section is enabled, turning groupBox1
 * on and panel1 off.
 */
using System.Windows.Forms;
using Xunit;

namespace NoahPatientExists.Tests
{
    /// <summary>
    /// Opens the settings window in this process, whose App.config holds the settings it loads.
    /// Needs a display (Xvfb under CI).
    /// </summary>
    public class SettingsWindowTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // The true argument searches nested containers too. Indexing [0] throws when no
            // control has that name, so a renamed control fails the test at this point.
            return (T) form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void WindowShowsTheSavedSettingsAndSwitchesSections()
        {
            using (var form = new ServiceOptions())
            {
                form.Show();

                Assert.True(Find<RadioButton>(form, "radioRemote").Checked);
                Assert.True(Find<RadioButton>(form, "radioFull").Checked);
                Assert.Equal("Data Source=patients.sqlite", Find<TextBox>(form, "tbConnectionString").Text);
                Assert.Equal("localhost", Find<TextBox>(form, "tbServer").Text);
                Assert.Equal("7150", Find<TextBox>(form, "tbPort").Text);
                Assert.False(Find<GroupBox>(form, "groupBox1").Enabled);
                Assert.True(Find<Panel>(form, "panel1").Enabled);

                Find<RadioButton>(form, "radioLocal").Checked = true;

                Assert.True(Find<GroupBox>(form, "groupBox1").Enabled);
                Assert.False(Find<Panel>(form, "panel1").Enabled);
            }
        }
    }
}
