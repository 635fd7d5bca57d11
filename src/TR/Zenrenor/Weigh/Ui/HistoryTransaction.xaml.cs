/*
 * Hosts the transaction history list. The constructor sets localized column headers, and the
 * Loaded handler builds the view model that feeds the grid as DataContext. Picking a row hands its
 * folio to the main window, which opens the detail view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TR.Zenrenor.Weigh.Viewmodels;
using System.Windows.Media.Animation;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// Lógica de interacción para HistoryTransaction.xaml
    /// </summary>
    public partial class HistoryTransaction : UserControl
    {
        public HistoryTransaction()
        {
            InitializeComponent();

            // The view model is built on each Loaded event, so reloading the control replaces the
            // DataContext with a fresh view model.
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;

            //Language
            txtCode.Header = Common.Language.getInfo("general_codes");
            txtProduct.Header = Common.Language.getInfo("general_product");
            txtTotalWeight.Header = Common.Language.getInfo("general_total_weight");
            txtTransaction.Header = Common.Language.getInfo("general_transaction_type");
            txtTotalPieces.Header = Common.Language.getInfo("general_total_pieces");
            txtDate.Header = Common.Language.getInfo("general_date");
            txtUser.Header = Common.Language.getInfo("user_name");
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private async void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception while building the view model shows a localized error. The
                // null-conditional call skips the message if the control has no window.
                DataContext = new HistoryTransactionViewModel();
            }
            catch (Exception ex)
            {
                ((MainWindow)Window.GetWindow(this))?.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        /// <summary>
        /// Selecting a row opens the detail of its folio.
        /// </summary>
        private void dgTransactions_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            Models.Transaction? transaction = dgTransactions.SelectedItem as Models.Transaction;
            // Selected items that are not transactions, or that have a null folio, are ignored.
            // Otherwise the cast assumes the control is hosted in MainWindow.
            if (transaction?.Folio != null)
            {
                MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
                mainWindow.HistoryTransactionDetail(transaction.Folio);
            }
        }
    }
}
