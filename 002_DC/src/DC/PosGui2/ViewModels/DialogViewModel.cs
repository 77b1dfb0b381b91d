/*
 * Runs a timed dialog and reports how it ended through OnFinish. ShowSetting resets the state,
 * fills in the text and starts a one-second countdown; its overloads add an icon and pick which of
 * three buttons appear, and ShowEditSetting or ShowListSetting add a masked input or a choice
 * list. A button press, Close, Stop or the countdown running out each stop the timer, set
 * DialogReturn, raise OnFinish and clear Visible. The view supplies the Action callbacks, which
 * are invoked without null checks, so they must be set before SetSettings, the icon overloads of
 * ShowSetting or the commands run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing.Imaging;

using DC.PosGui2.Enums;
using DC.PosGui2.Infrastructure;

using DC.PosGui2.Models;

namespace DC.PosGui2.ViewModels
{
    public class DialogViewModel : BaseModel
    {
        #region Bindings
        /// <summary>
        /// Each of these setters raises a change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        public bool ControlBox
        {
            get { return _controlBox; }
            set
            {
                _controlBox = value;
                OnPropertyChanged("ControlBox");
            }
        }
        public int LeftPos
        {
            get { return _left; }
            set
            {
                _left = value;
                OnPropertyChanged("LeftPos");
            }
        }

        public int TopPos
        {
            get { return _top; }
            set
            {
                _top = value;
                OnPropertyChanged("TopPos");
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged("Height");
            }
        }
        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }
        public double MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                _maxHeight = value;
                OnPropertyChanged("MaxHeight");
            }
        }
        public double MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                _maxWidth = value;
                OnPropertyChanged("MaxWidth");
            }
        }
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }
        public string TimeLabel
        {
            get { return _timeLabel; }
            set
            {
                _timeLabel = value;
                OnPropertyChanged("TimeLabel");
            }
        }
        public bool TopMost
        {
            get { return _topmost; }
            set
            {
                _topmost = value;
                OnPropertyChanged("TopMost");
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }
        /// <summary>
        /// The countdown decrements _timeout directly, so after ShowSetting this property holds the
        /// remaining seconds but raises no notification per tick; TimeLabel carries the visible
        /// countdown.
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                _timeout = value;
                OnPropertyChanged("Timeout");
            }
        }
        public MessageBoxImage Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }
        /// <summary>
        /// The selected list row. When the dialog finishes, UserEnter becomes 2 to the power Index,
        /// so row 0 gives "1" and row 3 gives "8".
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }
        public System.Windows.SizeToContent WindowSize
        {
            get { return _windowSize; }
            set
            {
                _windowSize = value;
                OnPropertyChanged("WindowSize");
            }
        }
        private bool _controlBox;
        private int _left = 0;
        private int _top = 0;
        private double _height = 0;
        private double _width = 0;
        private double _maxHeight = 0;
        private double _maxWidth = 0;
        private string _message;
        private string _timeLabel;
        private bool _topmost = false;
        private string _caption;
        private int _timeout = 0;
        private MessageBoxImage _icon = MessageBoxImage.None;
        private int _index = 0;
        private SizeToContent _windowSize;

        #endregion
        #region Actions
        /// <summary>
        /// Filled in by the view. The commands call HideAction, ShowAction and UpdateAction, the
        /// icon overload of ShowSetting calls SetIcon, the button overload calls UpdateAction, and
        /// SetSettings calls ControlBoxAction when the dialog is not closeable.
        /// </summary>
        public System.Action HideAction { get; set; }
        public System.Action ShowAction { get; set; }
        public System.Action UpdateAction { get; set; }
        public System.Action CloseAction { get; set; }
        public System.Action GetResultAction { get; set; }
        public System.Action SetIcon { get; set; }
        public System.Action ControlBoxAction { get; set; }
        #endregion

        #region
        /// <summary>
        /// Moves from NoInit after InitInternal to Init when shown and to InProcess once the
        /// countdown ticks. When the dialog ends, it becomes a button's result, None, Close or
        /// Timeout.
        /// </summary>
        public DialogResults DialogReturn { get; private set; }

        private ButtonModel _button1;
        public ButtonModel Button1 { get => _button1; }
        private ButtonModel _button2;
        public ButtonModel Button2 { get => _button2; }
        private ButtonModel _button3;
        public ButtonModel Button3 { get => _button3; }
        /// <summary>
        /// All three buttons are enabled together only while the mask is complete, which also
        /// overrides the enabled state ShowSetting gave the OK button.
        /// </summary>
        internal void MaskedTextBoxKeyUp()
        {
            if (_maskedTextBox.MaskCompleted)
            {
                Button1.Enabled = true;
                Button2.Enabled = true;
                Button3.Enabled = true;
            }
            else
            {
                Button1.Enabled = false;
                Button2.Enabled = false;
                Button3.Enabled = false;
            }
        }
        public MasketTextBoxModel _maskedTextBox;
        public MasketTextBoxModel MaskedTextBox
        {
            get { return _maskedTextBox; }
            set { }
        }

        private ListBoxModel _listBox;
        public ListBoxModel ListBox
        {
            get { return _listBox; }
            set { }
        }
        private List<ListBoxItemModel> _items = null;
        public List<ListBoxItemModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }
        /// <summary>
        /// May be raised on a thread-pool thread when the countdown expires, since
        /// System.Timers.Timer raises Elapsed there when no synchronizing object is set.
        /// </summary>
        public event OnFinishHandler OnFinish;
        public RelayCommand OnButton1Command { get; }
        public RelayCommand OnButton2Command { get; }
        public RelayCommand OnButton3Command { get; }

        private readonly System.Timers.Timer _oTimer;
        
        public string UserEnter;

        private WindowsMode modeWindow;
        /// <summary>
        /// The button, list and masked-box models are created before InitInternal because it writes
        /// to all of them; infinite max sizes mean no limit until SetSettings supplies one.
        /// </summary>
        public DialogViewModel()
        {
            Icon = System.Windows.MessageBoxImage.Information;
            TimeLabel = "00:00";

            Caption = "Dialog";

            _oTimer = new System.Timers.Timer();
            _oTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);

            _button1 = new ButtonModel();
            _button2 = new ButtonModel();
            _button3 = new ButtonModel();

            _maskedTextBox = new MasketTextBoxModel();

            _listBox = new ListBoxModel();
            _items = new List<ListBoxItemModel>();

            OnButton1Command = new RelayCommand(OnButton1CommandExecute);
            OnButton2Command = new RelayCommand(OnButton2CommandExecute);
            OnButton3Command = new RelayCommand(OnButton3CommandExecute);


            FontSize = 12;
            Height = 0;
            Width = 0;
            MaxHeight = double.PositiveInfinity;
            MaxWidth = double.PositiveInfinity;

            this.InitInternal();
        }

        private void UpdateVisibility(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Visibility");
        }

        /// <summary>
        /// Reads the user's input only once the dialog is hidden, which the button handlers ensure
        /// by clearing Visible first. In edit mode an incomplete mask turns the result into None,
        /// unless the countdown already ended, and OnFinish is raised here; the handler then raises
        /// it again with the same None.
        /// </summary>
        private void GetData()
        {
            if (!Visible)
            {
                if (modeWindow == WindowsMode.LIST)
                {
                    UserEnter = ((int)Math.Pow(2, Index)).ToString();
                }
                else if (modeWindow == WindowsMode.EDIT)
                {
                    UserEnter = MaskedTextBox.Text;
                    if (!MaskedTextBox.MaskCompleted && (DialogReturn != DialogResults.Timeout))
                    {
                        DialogReturn = DialogResults.None;
                        OnFinish?.Invoke(DialogReturn);
                    }
                }
            }
        }
        /// <summary>
        /// Stops the countdown before recording the button's result, so the timer stops rewriting
        /// DialogReturn with InProcess or Timeout.
        /// </summary>
        private void OnButton1CommandExecute(object o)
        {
            _oTimer.Stop();
            DialogReturn = Button1.Result;
            Visible = false;
            GetData();
            OnFinish?.Invoke(DialogReturn);
        }
        private void OnButton2CommandExecute(object o)
        {
            _oTimer.Stop();
            DialogReturn = Button2.Result;
            Visible = false;
            GetData();
            OnFinish?.Invoke(DialogReturn);
        }
        private void OnButton3CommandExecute(object o)
        {
            _oTimer.Stop();
            DialogReturn = Button3.Result;
            Visible = false;
            GetData();
            OnFinish?.Invoke(DialogReturn);
        }

        /// <summary>
        /// Created on first access and reused; executing it invokes HideAction, which must already
        /// be set.
        /// </summary>
        private ICommand hideCommand;
        public ICommand HideCommand
        {
            get
            {
                if (hideCommand == null)
                {
                    hideCommand = new RelayCommand(param =>
                    {
                        this.HideAction.Invoke();
                    });
                }

                return hideCommand;
            }
        }

        private ICommand showCommand;
        public ICommand ShowCommand
        {
            get
            {
                if (showCommand == null)
                {
                    showCommand = new RelayCommand(param =>
                    {
                        this.ShowAction.Invoke();
                    });
                }

                return showCommand;
            }
        }

        private ICommand updateCommand;
        public ICommand UpdateCommand
        {
            get
            {
                if (updateCommand == null)
                {
                    updateCommand = new RelayCommand(param =>
                    {
                        this.UpdateAction.Invoke();
                    });
                }
                return updateCommand;
            }
        }

        internal DialogResults GetResult()
        {
            return DialogReturn;
        }

        /// <summary>
        /// Zero or negative sizes keep the current values, so unset max limits stay infinite, while
        /// FontSize is copied as given to both this model and the list. AutoSize true makes the
        /// window size to its content in both directions; false leaves sizing manual.
        /// </summary>
        internal void SetSettings(PosGUIModel configuration)
        {
            if (configuration.Height > 0) this.Height = configuration.Height;
            if (configuration.Width > 0) this.Width = configuration.Width;

            if (configuration.MaxHeight > 0) this.MaxHeight = configuration.MaxHeight;
            if (configuration.MaxWidth > 0) this.MaxWidth = configuration.MaxWidth;

            if (!configuration.Closeable)
            {
                ControlBoxAction.Invoke();
            }

            this.FontSize = configuration.FontSize;
            ListBox.FontSize = configuration.FontSize;

            this.WindowSize = (configuration.AutoSize) ? SizeToContent.WidthAndHeight : SizeToContent.Manual;
        }
        /// <summary>
        /// Delegates to the three-argument overload first because that one calls InitInternal,
        /// which would otherwise reset the mode set afterwards back to NONE.
        /// </summary>
        internal void ShowSetting(string message, string caption, MessageBoxImage icon, int timeoutSec)
        {
            ShowSetting(message, caption, timeoutSec);

            Icon = icon;
            SetIcon.Invoke();

            modeWindow = WindowsMode.INFO;
        }

        /// <summary>
        /// Converts a GDI icon's handle into a WPF BitmapSource covering the whole icon, since
        /// Int32Rect.Empty selects the full image.
        /// </summary>
        internal BitmapSource GetImage(System.Drawing.Icon ico)
        {
            return Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// InitInternal sets _timeout to 10, then Timeout overwrites it with the caller's value.
        /// With 90 seconds, the first tick a second later shows "01:29"; with 0, the first tick
        /// ends the dialog as Timeout. All buttons start hidden so the overloads can reveal only
        /// the ones they need.
        /// </summary>
        public void ShowSetting(string text, string caption, int timeout)
        {
            InitInternal();

            Message = text;
            Caption = caption;
            Timeout = timeout;

            Button1.Visible = false;
            Button2.Visible = false;
            Button3.Visible = false;
            DialogReturn = DialogResults.Init;

            _oTimer.Start();
        }
        /// <summary>
        /// Buttons fill from the right: Button3 alone for OK, Button2 and Button3 for pairs, and
        /// all three for YesNoCancel. Only the OK and default cases set Enabled; the others leave
        /// it as it was. UpdateAction runs last so the view sees the final layout.
        /// </summary>
        internal void ShowSetting(string message, string caption, MessageBoxButton buttons, MessageBoxImage icon, int timeoutSec)
        {
            ShowSetting(message, caption, icon, timeoutSec);

            switch (buttons)
            {
                case MessageBoxButton.OK:
                    {
                        Button3.Enabled = true;
                        Button3.Visible = true;
                        Button3.Result = DialogResults.Ok;
                        Button3.Text = "ОК";
                    }
                    break;
                case MessageBoxButton.OKCancel:
                    {
                        Button2.Visible = true;
                        Button3.Visible = true;

                        Button2.Result = DialogResults.Ok;
                        Button3.Result = DialogResults.Cancel;

                        Button2.Text = "ОК";
                        Button3.Text = "Отмена";
                    }
                    break;
                case MessageBoxButton.YesNo:
                    {
                        Button2.Visible = true;
                        Button3.Visible = true;

                        Button2.Result = DialogResults.Yes;
                        Button3.Result = DialogResults.No;

                        Button2.Text = "Да";
                        Button3.Text = "Нет";
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    {
                        Button1.Visible = true;
                        Button2.Visible = true;
                        Button3.Visible = true;

                        Button1.Result = DialogResults.Yes;
                        Button2.Result = DialogResults.No;
                        Button3.Result = DialogResults.Cancel;

                        Button1.Text = "Да";
                        Button2.Text = "Нет";
                        Button3.Text = "Отмена";
                    }
                    break;
                default:
                    {
                        Button3.Enabled = true;
                        Button3.Visible = true;
                        Button3.Result = DialogResults.Ok;
                        Button3.Text = "ОК";
                    }
                    break;
            }

            UpdateAction.Invoke();
        }

        /// <summary>
        /// Picks the input source by which control is visible rather than by mode. Whatever the
        /// branch, the result ends as None, and with an incomplete mask OnFinish is raised twice
        /// with None.
        /// </summary>
        public void Close()
        {
            if (ListBox.Visible)
            {
                UserEnter = ((int)Math.Pow(2, Index)).ToString();
            }
            else if (_maskedTextBox.Visible)
            {
                UserEnter = _maskedTextBox.Text;
                if (!_maskedTextBox.MaskCompleted && (DialogReturn != DialogResults.Timeout))
                {
                    DialogReturn = DialogResults.None;
                    OnFinish?.Invoke(DialogReturn);
                }
            }

            _oTimer.Stop();
            DialogReturn = DialogResults.None;
            OnFinish?.Invoke(DialogReturn);
            Visible = false;
        }

        /// <summary>
        /// Ends the dialog with Close without reading any user input.
        /// </summary>
        public void Stop()
        {
            _oTimer.Stop();
            DialogReturn = DialogResults.Close;
            OnFinish?.Invoke(DialogReturn);
            Visible = false;
        }

        /// <summary>
        /// The buttons stay disabled until MaskedTextBoxKeyUp sees a complete mask. If the mask
        /// setter throws, 1 is returned with the buttons already disabled and the box still hidden;
        /// 0 means edit mode is on.
        /// </summary>
        public int ShowEditSetting(string mask)
        {
            Button1.Enabled = false;
            Button2.Enabled = false;
            Button3.Enabled = false;

            try
            {
                MaskedTextBox.Mask = mask;
            }
            catch
            {
                return 1;
            }

            MaskedTextBox.Visible = true;

            modeWindow = WindowsMode.EDIT;

            return 0;
        }
        /// <summary>
        /// Splits on the newlines that MessageData produced from ';' and drops empty entries, so
        /// the queries "A\n\nB" give two rows. Rows go into this model's Items, cleared in place,
        /// not into ListBox.Items. Index moves to -1 while the list is rebuilt, then to 0,
        /// selecting the first row. Button1 is left as it was.
        /// </summary>
        public void ShowListSetting(string queries)
        {
            string[] indexes = queries.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

            Index = -1;
            while (Items.Count > 0)
            {
                Items.RemoveAt(0);
            }
            foreach (string text in indexes)
            {
                Items.Add(new ListBoxItemModel(text, FontSize));
            }
            Index = 0;

            Button2.Enabled = true;
            Button3.Enabled = true;

            ListBox.Visible = true;

            modeWindow = WindowsMode.LIST;
        }

        /// <summary>
        /// Resets the per-dialog state: mode, result, button results, hidden list and input box, a
        /// 10-second default countdown at 1000 ms per tick, topmost and no input. Button texts,
        /// visibility and Items are not touched here.
        /// </summary>
        internal void InitInternal()
        {
            modeWindow = WindowsMode.NONE;
            Visible = false;
            DialogReturn = DialogResults.NoInit;

            Button1.Result = DialogResults.None;
            Button2.Result = DialogResults.None;
            Button3.Result = DialogResults.None;

            ListBox.Visible = false;

            _maskedTextBox.Visible = false;
            _maskedTextBox.Text = "";

            _timeout = 10;

            _oTimer.Stop();
            _oTimer.Interval = 1000;

            TopMost = true;

            UserEnter = null;
        }
        /// <summary>
        /// Each tick with time left sets InProcess and shows the remaining time as mm:ss, so 75
        /// becomes 74 and "01:14". The tick that finds 0 ends the dialog, so a Timeout of 3 ends on
        /// the fourth tick, about four seconds in.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (source is System.Timers.Timer oTimer)
            {
                if (_timeout > 0)
                {
                    DialogReturn = DialogResults.InProcess;
                    _timeout--;
                    try
                    {
                        TimeLabel = string.Format("{0:D2}:{1:D2}", _timeout / 60, _timeout % 60);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    oTimer.Stop();
                    DialogReturn = DialogResults.Timeout;
                    OnFinish?.Invoke(DialogReturn);
                    Visible = false;
                }
            }
        }

        public delegate void OnFinishHandler(DialogResults dlgResult);
        #endregion
    }
}
