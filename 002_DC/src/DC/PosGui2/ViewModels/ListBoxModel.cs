/*
 * Bindable list models: ListBoxModel holds its own item list and a selected id, and
 * ListBoxItemModel is one row with its text and font size. ToString returns the text, so a list
 * without an item template shows it.
 */
using System.Collections.Generic;

namespace DC.PosGui2.ViewModels
{
    public class ListBoxModel : BaseModel
    {
        private List<ListBoxItemModel> _items = null;
        int _selectedItemId = 0;

        public ListBoxModel() : base()
        {
            _items = new List<ListBoxItemModel>();
        }

        public List<ListBoxItemModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public int SelectedItemId
        {
            get { return _selectedItemId; }
            set {
                // Notifies only on a real change, unlike the other setters here, which notify on
                // every set.
                if (value != _selectedItemId)
                {
                    _selectedItemId = value;
                    OnPropertyChanged("SelectedItemId");
                }
            }
        }
    }
    public class ListBoxItemModel : BaseModel
    {
        // text to show
        private string _text;

        /// <summary>
        /// Id is not set here and stays 0 unless assigned; DialogViewModel.ShowListSetting creates
        /// rows without one.
        /// </summary>
        public ListBoxItemModel(string text, double fontSize) : base()
        {
            _text = text;
            this.FontSize = fontSize;
        }
        public override string ToString()
        {
            return Text;
        }
        // unique identifier
        public int Id { get; set; }

        // text to show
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
