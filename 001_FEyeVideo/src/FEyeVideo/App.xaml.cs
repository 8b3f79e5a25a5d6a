/*
 * Application entry point: Main creates the WPF application, points its startup window at
 * MainWindow.xaml and runs the message loop until the application shuts down.
 */
namespace FEyeVideo {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Точка входа приложения.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void Main() {
            App app = new App();
            // StartupUri has to be set before Run, because Run opens the first window from it.
            app.InitializeComponent();
            app.Run();
        }
    }
}
