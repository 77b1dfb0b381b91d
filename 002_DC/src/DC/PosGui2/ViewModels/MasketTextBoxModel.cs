using System.ComponentModel;

namespace DC.PosGui2.ViewModels
{
    /// <summary>
    /// Masked input of the edit dialog. Text is what the user typed; MaskCompleted tells whether
    /// it fills every required position of Mask.
    /// </summary>
    public class MasketTextBoxModel : BaseModel
    {
        private MaskedTextProvider _provider;

        /// <summary>
        /// A mask in MaskedTextProvider syntax, e.g. "00-00"; a mask it rejects throws.
        /// </summary>
        public string Mask
        {
            get { return _provider?.Mask; }
            set
            {
                _provider = new MaskedTextProvider(value);
                OnPropertyChanged("Mask");
            }
        }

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

        public bool MaskCompleted
        {
            get { return _provider != null && _provider.Set(_text ?? "") && _provider.MaskCompleted; }
        }
    }
}
