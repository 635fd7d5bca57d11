/*
 * Shows the user list. A fresh UsersViewModel is built each time the control loads, and the column
 * headers are localized once when the control is constructed. Selecting a row opens that user's
 * detail through the main window, and the add button opens the new-user form.
 */
using System.Windows;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Viewmodels;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class Users
    {
        public Users()
        {
            InitializeComponent();
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;

            HeaderName.Header = Common.Language.getInfo("general_name");
            HeaderEmail.Header = Common.Language.getInfo("general_email");
            HeaderProfile.Header = Common.Language.getInfo("general_profile");
            HeaderDate.Header = Common.Language.getInfo("general_date");
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception while building the view model is caught and ignored, so the grid
                // simply stays without a data source.
                DataContext = new UsersViewModel();
            }
            catch (System.Exception ex)
            {
                var error = ex.Message;
            }
        }

        private void dgUsers_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            MainWindow? mainWindow = (MainWindow?)Window.GetWindow(this);
            try
            {
                Models.User? currentInfo = (Models.User?)dgUsers.SelectedItem;
                if (currentInfo != null)
                {
                    // idUser is held as a string. Null gives 0, and only ids greater than 0 open
                    // the detail view.
                    int idUser = currentInfo.idUser != null ? int.Parse(currentInfo.idUser) : 0;
                    if (idUser > 0)
                    {
                        mainWindow?.UserDetail(idUser);
                    }
                }
            }
            catch (System.Exception)
            {
                // A non-numeric idUser makes int.Parse throw, and that is reported here as a send
                // error.
                mainWindow?.showMessage(Common.Language.getInfo("message_error_send_information"));
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            MainWindow? mainWindow = (MainWindow?)Window.GetWindow(this);
            mainWindow?.UserAdd();
        }
    }
}
