using Install.Utilites;
using System.Windows;

namespace Install.ViewModel.Windows
{
    internal class ConfirmWindowViewModel : ViewModelBase
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                this.OnPropertyChanged("Title");
            }
        }

        string _tip;
        public string Tip
        {
            get { return _tip; }
            set
            {
                _tip = value;
                this.OnPropertyChanged("Tip");
            }
        }

        public Visibility TitleVisble { get; set; }
        public Visibility CancelButtonVisble { get; set; }

        public Tools.DialogButtonType DialogButton { get; set; }

        public ConfirmWindowViewModel(string title, string description, Tools.DialogButtonType dialogButton)
        {
            Title = title;
            Tip = description;
            TitleVisble = string.IsNullOrEmpty(Title) ? Visibility.Collapsed : Visibility.Visible;
            switch (dialogButton)
            {
                case Tools.DialogButtonType.OK:
                    CancelButtonVisble = Visibility.Collapsed;
                    break;
                case Tools.DialogButtonType.OKCancel:
                    CancelButtonVisble = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
    }
}
