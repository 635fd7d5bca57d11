/*
 * Shows the rows of one folio. LoadHistoryTransactionDetail fetches the full folio list from the
 * repository, deserializes the JSON response and copies only the entries whose folio matches into
 * the grid. The print button passes one grid row's values to the printer repository. The return
 * button switches the main window back to the history list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// Lógica de interacción para HistoryTransactionDetail.xaml
    /// </summary>
    public partial class HistoryTransactionDetail : UserControl
    {
        /// <summary>
        /// Holds the whole deserialized list from the last successful load, not just the rows shown
        /// in the grid.
        /// </summary>
        private ObservableCollection<Transaction>? _transactions;

        public HistoryTransactionDetail()
        {
            InitializeComponent();

            txtFolio.Header = Common.Language.getInfo("general_folio");
            txtCode.Header = Common.Language.getInfo("general_code");
            txtNetWeight.Header = Common.Language.getInfo("general_net_weight");
            txtTotalPieces.Header = Common.Language.getInfo("general_pieces");
        }
        public async void LoadHistoryTransactionDetail(string vFolio)
        {
            try
            {
                // ItemsSource is cleared first because WPF rejects direct changes to Items while a
                // source is bound. Clearing the items then keeps a new folio from appending to the
                // previous one.
                dgTransactions.ItemsSource = null;
                dgTransactions.Items.Clear();

                ResponseDataGeneric<List<Transaction>>? dataResultAp = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Transaction>>>(await TransactionRepository.folios(0));

                if (dataResultAp?.code == Common.Common.CODE_SUCCESS)
                {
                    _transactions = new ObservableCollection<Transaction>(dataResultAp.data);

                    foreach (Transaction item in _transactions)
                    {
                        // This is an exact, case-sensitive string match, so every entry sharing
                        // the folio is shown. Each row is a new copy carrying only folio, code,
                        // net weight and pieces.
                        if (item.Folio == vFolio)
                        {
                            dgTransactions.Items.Add(new Transaction
                            {
                                Folio = item.Folio,
                                Code = item.Code,
                                NetWeight = item.NetWeight,
                                TotalPieces = item.TotalPieces,
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as invalid JSON, shows a localized error. A response without
                // the success code just leaves the grid empty.
                MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
                mainWindow.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Transaction transaction = new ();
            // Each iteration overwrites the same object, so the values sent to print are those of
            // the last row. With no rows, the default-constructed transaction is sent unchanged.
            foreach (var item in dgTransactions.Items.OfType<Transaction>())
            {
                transaction.Code = item.Code;
                transaction.NetWeight = item.NetWeight;
                transaction.TotalPieces = item.TotalPieces;
                transaction.Folio = item.Folio;
            }

            // Printing runs on the click's thread; the method returns nothing.
            PrinterRepository.getPrinterByFolio(transaction);
        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            mainWindow.HistoryTransaction();
        }
    }
}
