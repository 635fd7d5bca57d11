/*
 * Shows tares in a grid with localized column headers, builds its view model when loaded, and
 * hands navigation to the hosting MainWindow. Selecting a row with a positive id opens that tare's
 * detail, and the add button opens the add view; failures are reported through the window's
 * message display.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Viewmodels;


namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// User interaction logic for Tares.xaml
    /// </summary>
    public partial class Tares : UserControl
    {


        public Tares()
        {

            // InitializeComponent must run first because the header assignments below use elements
            // named in the XAML.
            InitializeComponent();
            this.Loaded += UC_Loaded;
            this.Unloaded += UC_Unloaded;
            HeaderDescription.Header = Common.Language.getInfo("general_description");
            HeaderDate.Header = Common.Language.getInfo("general_date");
            HeaderSize.Header = Common.Language.getInfo("general_size");
            HeaderTares.Header = Common.Language.getInfo("title_tares");
        }
        private void UC_Unloaded(object sender,
                                RoutedEventArgs e)
        {

        }

        private async void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // A new view model is created on every Loaded event, so showing the control again
                // rebuilds its data.
                DataContext = new TaresViewModel();
            }
            catch (Exception ex)
            {
                ((MainWindow)Window.GetWindow(this))?.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        private void dgTares_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            try
            {

                Models.Tare currentInfo = (Models.Tare)dgTares.SelectedItem;
                if (currentInfo != null)
                {
                    // The id is parsed from its string form; a null id becomes 0, which the check
                    // below skips.
                    int idTare = currentInfo.idTare != null ? int.Parse(currentInfo.idTare.ToString()) : 0;
                    if (idTare > 0)
                    {
                        mainWindow.TareDetail(idTare);
                    }
                }
            }
            catch (Exception ex)
            {
                mainWindow.showMessage(Common.Language.getInfo("message_error_send_information"));
            }
        }


        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)Window.GetWindow(this);
            
            // Adding a tare is handled by the host window.
            window.TareAdd();
        }
    }
}
