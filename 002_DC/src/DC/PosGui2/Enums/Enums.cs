namespace DC.PosGui2.Enums
{
    /// <summary>
    /// State of a dialog, from its set-up to the way it ended.
    /// </summary>
    public enum DialogResults
    {
        NoInit,
        Init,
        InProcess,
        Ok,
        Yes,
        Cancel,
        No,
        Timeout,
        None,
        Close,
        Error
    }

    /// <summary>
    /// State shown by the tray icon.
    /// </summary>
    public enum IconsType
    {
        Off,
        Listen,
        ShowMessage,
        ShowList,
        ShowEdit
    }

    /// <summary>
    /// What the dialog window is showing.
    /// </summary>
    public enum WindowsMode
    {
        NONE,
        INFO,
        LIST,
        EDIT
    }

    public static class Errors
    {
        /// <summary>
        /// Result of the server's Init and Run.
        /// </summary>
        public enum Err
        {
            Init,
            ConfigFile,
            InvalidRunningState,
            WorkingThreadExist,
            Ok
        }
    }
}
