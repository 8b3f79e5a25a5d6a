/*
 * Choice dialog: the combo box starts on its first item, and the window closes with a true
 * DialogResult on Enter or when the drop-down closes, and with false on Escape.
 */
namespace FEyeVideo {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    public partial class RotateWnd : System.Windows.Window {
               
        public RotateWnd() {
            this.InitializeComponent();
            cb.SelectedIndex = 0;
        }


        private void Win_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                DialogResult = false;
                Close();
                return;
            }
            if (e.Key == Key.Enter) {
                DialogResult = true;
                Close();
                return;
            }
        }

        /// <summary>
        /// Any closing of the drop-down counts as confirming, even when the same item stays
        /// selected.
        /// </summary>
        private void cb_DropDownClosed(object sender, EventArgs e) {
            DialogResult = true;
            Close();
        }
    }
}
