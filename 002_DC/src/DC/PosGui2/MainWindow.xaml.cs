/*
 * Hosts the main view-model in a window that starts hidden. The constructor gives the model
 * callbacks to close, show, hide and restore the window, keeping any the model already set. It
 * then sets the off icon and calls init, and sets the off icon again if init returns false.
 * Minimizing hides the window, and closing it shuts down the whole application.
 */
using System;
using System.ComponentModel;

using System.Windows;
using DC.PosGui2.ViewModels;
using DC.PosGui2.Enums;
using System.Windows.Forms;

namespace DC.PosGui2
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private MainViewModel model = null;

        public MainWindow()
        {
            InitializeComponent();

            Visibility = Visibility.Hidden;

            DataContext = model = new MainViewModel();

            if (model != null)
            {
                if ( model.CloseAction == null )
                {
                    model.CloseAction = () => { CloseCallback(); };
                }
                if(model.ShowAction == null)
                {
                    model.ShowAction = () => { Show(); };
                }
                if(model.HideAction == null)
                {
                    model.HideAction = () => { Hide(); };
                }
                if (model.WindowStateAction == null)
                {
                    // Restoring always goes to the Normal state, never to Maximized.
                    model.WindowStateAction = () => { SetWindowState(WindowState.Normal); };
                }
            }
            model?.ModifyIcon(IconsType.Off);

            if (!model.init())
            {
                model?.ModifyIcon(IconsType.Off);
            }
        }
        private void SetWindowState(WindowState state)
        {
            WindowState = state;
        }
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
                Hide();
            base.OnStateChanged(e);
        }
        private delegate void closeCallback();
        public void CloseCallback()
        {
            // Close may be requested from a non-UI thread; Invoke re-enters this method
            // synchronously on the dispatcher thread, where the second call reaches Close.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new closeCallback(CloseCallback), null);
            }
            else
            {
                Close();
            }
        }

        private void DataWindow_Closing(object sender, CancelEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
