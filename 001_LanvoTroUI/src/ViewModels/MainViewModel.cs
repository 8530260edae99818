/*
 * Holds one busy flag for the main screen, raising PropertyChanged only when it changes; it starts
 * false.
 */
namespace LanvoTro.UI.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private bool m_IsBusy;

        public MainViewModel()
        {
            IsBusy = false;
        }

        //  Public interface
        public bool IsBusy
        {
            get { return m_IsBusy; }
            set { if (m_IsBusy != value) { m_IsBusy = value; RaisePropertyChanged(); } }
        }
    }
}
