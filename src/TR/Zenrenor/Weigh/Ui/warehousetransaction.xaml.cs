/*
 * Hosts the warehouse transaction screen. The dialog and weighing-result services are injected
 * through the constructor and passed to a new WarehouseTransactionViewModel each time the control
 * loads. On unload, the view model's disconnect command is executed. The product button opens the
 * product detail by the typed code, and the sample button opens the samples view.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Services;
using TR.Zenrenor.Weigh.Viewmodels;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class WarehouseTransaction
    {
        private readonly IDialogAlert _dialogAlert;
        private readonly IWeighingResult _weighingResult;

        public WarehouseTransaction(
            IDialogAlert dialogAlert,
            IWeighingResult weighingResult
        )
        {
            InitializeComponent();
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;
            _dialogAlert = dialogAlert;
            _weighingResult = weighingResult;
        }

        /// <summary>
        /// Executes CommunicationDisconectCommand when the control leaves the tree, provided the
        /// DataContext is a WarehouseTransactionViewModel.
        /// </summary>
        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as WarehouseTransactionViewModel)?.CommunicationDisconectCommand.Execute(null);
        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When Common.Common.isModule is true, only the audit container is shown;
                // otherwise the transaction and folio containers are shown instead.
                if (Common.Common.isModule)
                {
                    contAuditory.Visibility = Visibility.Visible;
                    contTransaction.Visibility = Visibility.Collapsed;
                    contFolio.Visibility = Visibility.Collapsed;
                }
                else
                {
                    contAuditory.Visibility = Visibility.Collapsed;
                    contTransaction.Visibility = Visibility.Visible;
                    contFolio.Visibility = Visibility.Visible;
                }

                DataContext = new WarehouseTransactionViewModel(_dialogAlert, _weighingResult);
            }
            catch (System.Exception ex)
            {
                // Failures while setting visibility or creating the view model are caught and
                // ignored.
                var error = ex.Message;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // An empty code and a code of 0 or less both show the same select-code alert; only a
            // positive code opens the product detail.
            if (this.IdProduct.Text != "")
            {
                // The text must parse as an int here, otherwise int.Parse throws.
                int idProduct = int.Parse(this.IdProduct.Text);
                if (idProduct > 0)
                {
                    MainWindow? mainWin = (MainWindow?)Window.GetWindow(this);
                    mainWin?.ProductDetail(idProduct);
                }
                else
                    _dialogAlert.showSimpleDialogAlert(Common.Language.getInfo("general_select_code"));
            }
            else
                _dialogAlert.showSimpleDialogAlert(Common.Language.getInfo("general_select_code"));
        }

        private void only_numbers_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The input is accepted when it contains at least one digit. For example, "5" passes,
            // while "a" is marked handled and never reaches the box.
            Regex input = new Regex("[0-9]");
            e.Handled = !input.IsMatch(e.Text);
        }

        private void btnSample_Click(object sender, RoutedEventArgs e)
        {
            MainWindow? mainWin = (MainWindow?)Window.GetWindow(this);
            mainWin?.Samples();
        }
    }
}
