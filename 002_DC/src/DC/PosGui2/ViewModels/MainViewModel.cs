using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DC.PosGui2.Enums;
using DC.PosGui2.Properties;
using DC.PosGui2.Resources;

namespace DC.PosGui2.ViewModels
{
    /// <summary>
    /// Model of the hidden main window: the tray icon that shows the server's state, its exit
    /// menu, and the server (Core) that init starts.
    /// </summary>
    public class MainViewModel
    {
        public Action CloseAction { get; set; }
        public Action ShowAction { get; set; }
        public Action HideAction { get; set; }
        public Action WindowStateAction { get; set; }

        private readonly NotifyIcon _notifyIcon;
        private Core _core;
        private IconsType _currentIcon;
        private string _listenAddress;

        public MainViewModel()
        {
            _notifyIcon = new NotifyIcon { Text = "PosGui2", ContextMenuStrip = new ContextMenuStrip() };
            _notifyIcon.ContextMenuStrip.Items.Add("Выход", null, (sender, e) => Exit());
        }

        /// <summary>
        /// The address from the config, shown in the icon's tooltip.
        /// </summary>
        public string ListenAddress
        {
            get { return _listenAddress; }
            set
            {
                _listenAddress = value;
                _notifyIcon.Text = "PosGui2 " + value;
            }
        }

        /// <summary>
        /// The dialog's position kept at the last exit; -1 when there is none.
        /// </summary>
        public Point dlgLoc
        {
            get { return new Point(Settings.Default.LeftDialog, Settings.Default.TopDialog); }
        }

        public IconsType CurrentIcon
        {
            get { return _currentIcon; }
            set { ModifyIcon(value); }
        }

        public void ModifyIcon(IconsType icon)
        {
            _currentIcon = icon;
            switch (icon)
            {
                case IconsType.Listen:
                    _notifyIcon.Icon = Resource.user_headphones;
                    break;
                case IconsType.ShowMessage:
                    _notifyIcon.Icon = Resource.hand_point;
                    break;
                case IconsType.ShowList:
                    _notifyIcon.Icon = Resource.hand_point_find;
                    break;
                case IconsType.ShowEdit:
                    _notifyIcon.Icon = Resource.hand_point2;
                    break;
                default:
                    _notifyIcon.Icon = Resource.gear_forbidden;
                    break;
            }
            _notifyIcon.Visible = true;
        }

        /// <summary>
        /// Starts the daily log beside the program and the server; false when the server does not
        /// listen, with the reason in the log.
        /// </summary>
        public bool init()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            Trace.Listeners.Add(new FileTracer(Path.Combine(Path.GetDirectoryName(location), "PosGui2_"), ".log", true));

            _core = new Core(this);
            if (!_core.Init() || (_core.Run() != Errors.Err.Ok))
            {
                Trace.WriteLine("Сервер не запущен: " + _core.Error);
                return false;
            }
            Trace.WriteLine("Сервер слушает " + ListenAddress);
            return true;
        }

        private void Exit()
        {
            if (_core != null)
            {
                _core.Stop();
                Point location = _core.getDlgLocation();
                Settings.Default.LeftDialog = location.X;
                Settings.Default.TopDialog = location.Y;
                Settings.Default.Save();
            }
            _notifyIcon.Visible = false;
            CloseAction?.Invoke();
        }
    }
}
