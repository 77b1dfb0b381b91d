/*
 * Adds to VisibleModel a FontSize that raises no change notification and an Enabled flag that
 * notifies on every set.
 */
namespace DC.PosGui2.ViewModels
{
    public class BaseModel : VisibleModel
    {
        public double FontSize { get; set; }

        private bool _enabled = true;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }
    }
}
