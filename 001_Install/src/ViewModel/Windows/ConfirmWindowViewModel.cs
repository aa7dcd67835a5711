/*
 * Supplies a confirmation dialog's title, message and visible buttons. The title is hidden when
 * empty, and Cancel shows only for OKCancel.
 */
using Install.Utilites;
using System.Windows;

namespace Install.ViewModel.Windows
{
    class ConfirmWindowViewModel : ViewModelBase
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _tip;
        public string Tip
        {
            get => _tip;
            set
            {
                _tip = value;
                OnPropertyChanged(nameof(Tip));
            }
        }

        /// <summary>
        /// Set once in the constructor with no change notification, so later changes won't reach
        /// the view.
        /// </summary>
        public Visibility TitleVisble { get; set; }

        public Visibility CancelButtonVisble { get; set; }

        public Tools.DialogButtonType DialogButton { get; set; }

        public ConfirmWindowViewModel(string title, string description, Tools.DialogButtonType dialogButton)
        {
            Title = title;
            Tip = description;

            TitleVisble = string.IsNullOrEmpty(Title) ? Visibility.Collapsed : Visibility.Visible;


            // Any other DialogButtonType value leaves CancelButtonVisble at its default,
            // Visibility.Visible.
            switch (dialogButton)
            {
                case Tools.DialogButtonType.OK:
                    CancelButtonVisble = Visibility.Collapsed;
                    break;
                case Tools.DialogButtonType.OKCancel:
                    CancelButtonVisble = Visibility.Visible;
                    break;
            }
        }
    }
}
