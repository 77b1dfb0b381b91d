/*
 * One dialog button: its caption, which notifies bindings when set, and the DialogResults value
 * reported when it is pressed.
 */
using DC.PosGui2.Enums;

namespace DC.PosGui2.ViewModels
{
    public class ButtonModel : BaseModel
    {
        public DialogResults Result { get; set; }
 
        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
