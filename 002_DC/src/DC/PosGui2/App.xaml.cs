/*
 * Allows only one running instance: startup creates and takes a named system mutex, and if another
 * process already holds it, a warning box appears and the app shuts down; otherwise
 * MainWindow.xaml becomes the startup window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DC.PosGui2.Properties;

namespace DC.PosGui2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Held in a field for the app's lifetime so the mutex stays owned.
        /// </summary>
        private Mutex runningMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            bool hasHandle = false;
            runningMutex = new Mutex(true, "TestGUI DualConnector Mutex", out hasHandle);
            if (!hasHandle)
            {
                MessageBox.Show("Приложение уже запущено!\nСмотрите иконку в Tray!", "Внимание!!!", MessageBoxButton.OK, MessageBoxImage.Hand);
                Current.Shutdown();
                return;
            }
            StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            base.OnStartup(e);
        }
    }
}
