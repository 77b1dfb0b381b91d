using System.ComponentModel;

namespace DC.PosGui2.ViewModels
{
    /// <summary>
    /// Base of the view models: change notification and the Visible flag.
    /// </summary>
    public class VisibleModel : INotifyPropertyChanged
    {
        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
