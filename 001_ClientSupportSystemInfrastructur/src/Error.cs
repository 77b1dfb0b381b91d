using System.Windows;

namespace ClientSupportSystem.Infrastructure.IKR
{
    /// <summary>
    /// One message box definition of ErrorHelper: its name, caption, text, buttons and icon.
    /// </summary>
    public class Error
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Message { get; set; }
        public MessageBoxButton Buttons { get; set; }
        public MessageBoxImage Icon { get; set; }
    }
}
