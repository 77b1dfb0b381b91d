using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

using DC.PosGui2.Resources;
using DC.PosGui2.ViewModels;

namespace DC.PosGui2
{
    /// <summary>
    /// The dialog window: the view of DialogViewModel. One window serves every request; requests
    /// arrive on worker threads, so the model's actions go through the Dispatcher.
    /// </summary>
    public partial class DialogWindow : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private readonly DialogViewModel _model;

        public DialogWindow(DialogViewModel model)
        {
            InitializeComponent();
            DataContext = _model = model;

            _model.ShowAction = () => Dispatcher.BeginInvoke(new Action(ShowDialogWindow));
            _model.HideAction = () => Dispatcher.BeginInvoke(new Action(Hide));
            _model.UpdateAction = () => Dispatcher.BeginInvoke(new Action(UpdateLayout));
            _model.CloseAction = () => Dispatcher.BeginInvoke(new Action(Close));
            _model.SetIcon = () => Dispatcher.BeginInvoke(new Action(() => { image.Source = GetIcon(); }));
            // Not closeable: the window gets no system menu, so no close button.
            _model.ControlBoxAction = () => SourceInitialized += (sender, e) =>
            {
                IntPtr handle = new WindowInteropHelper(this).Handle;
                SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
            };
            _model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Visible")
                {
                    (_model.Visible ? _model.ShowAction : _model.HideAction).Invoke();
                }
            };
        }

        /// <summary>
        /// Items is a plain list that the model refills while the window is hidden, so the list
        /// box is refreshed and given the model's Index each time the dialog shows. FontSize
        /// raises no change notification and SetSettings sets it after the window binds it, so
        /// both font size bindings are read again here.
        /// </summary>
        private void ShowDialogWindow()
        {
            GetBindingExpression(FontSizeProperty).UpdateTarget();
            listBox.GetBindingExpression(FontSizeProperty).UpdateTarget();
            listBox.Items.Refresh();
            listBox.SelectedIndex = _model.Index;
            Show();
            Activate();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible)
            {
                _model.Index = listBox.SelectedIndex;
            }
        }

        private ImageSource GetIcon()
        {
            switch (_model.Icon)
            {
                case MessageBoxImage.Asterisk:
                    return _model.GetImage(Resource._121);
                case MessageBoxImage.Question:
                    return _model.GetImage(Resource._122);
                case MessageBoxImage.Exclamation:
                    return _model.GetImage(Resource._129);
                case MessageBoxImage.Hand:
                    return _model.GetImage(Resource._53);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A close by the user ends the dialog through the model and keeps the window for the
        /// next request; a hidden window closes for good.
        /// </summary>
        private void DialogWindow_Closing(object sender, CancelEventArgs e)
        {
            if (IsVisible)
            {
                e.Cancel = true;
                _model.Close();
            }
        }

        private void MaskedTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            _model.MaskedTextBoxKeyUp();
        }
    }
}
