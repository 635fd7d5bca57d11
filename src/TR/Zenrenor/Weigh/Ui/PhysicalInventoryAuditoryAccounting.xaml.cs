/*
 * Lets the user count each item of a physical inventory, either by typing an amount or by reading
 * it from a scale, and then send the count. The injected weighing result becomes the DataContext
 * on Loaded and is later read back as PhysicalInventoryAuditoryAccountingViewModel, so the
 * handlers depend on it being that type. Reading the scale records the row's code in
 * Common.Common.MODULE_CODE and marks the row selected before asking the main window to weigh.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Services;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class PhysicalInventoryAuditoryAccounting : UserControl
    {

        IDialogAlert _dialogAlert;
        IWeighingResult _weighingResult;
        public PhysicalInventoryAuditoryAccounting(IDialogAlert dialogAlert, IWeighingResult weighingResult)
        {
            InitializeComponent();


            this.Loaded += UC_Loaded;
            this.Unloaded += UC_Unloaded;


            _dialogAlert = dialogAlert;
            _weighingResult = weighingResult;

            HeaderCode.Header = Common.Language.getInfo("general_codes");
            HeaderName.Header = Common.Language.getInfo("general_name");
            HeaderDescription.Header = Common.Language.getInfo("general_comment");
            HeaderQuantityAvailable.Header = Common.Language.getInfo("general_quantity_available");
            HeaderAccounted.Header = Common.Language.getInfo("message_accounted");
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DataContext = _weighingResult;
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                var dc = btn.DataContext as Models.PhysicalInventoryAuditoryAccounting;
                if (dc != null)
                {
                    // A DataContext of another type makes vm null, so Send is skipped without an
                    // error.
                    var vm = this.DataContext as Viewmodels.PhysicalInventoryAuditoryAccountingViewModel;
                    vm?.Send(dc);
                }
            }
            catch (Exception ex)
            {
                _dialogAlert.showSimpleDialogAlert(Common.Language.getInfo("message_error_send_information"));
            }

        }

        private void OnlyNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the newly typed text in e.Text is tested, not the whole box content. "7", "."
            // or "+" pass, while "a" or "-" fail, and Handled = true drops that input.
            var regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void btnReadScale_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                var dc = btn.DataContext as Models.PhysicalInventoryAuditoryAccounting;
                if (dc != null)
                {

                    // The code and the selected row are both set before GetWeighing, so they are
                    // already in place when it runs. Unlike Send, the direct cast below throws if
                    // DataContext is another type, which lands in the catch and shows the load
                    // error.
                    Common.Common.MODULE_CODE = dc.vCode;
                    // The weighing result goes to the selected row.
                    ((Viewmodels.PhysicalInventoryAuditoryAccountingViewModel)DataContext).SelectedItem = dc;

                    var mainWindow = (MainWindow)Window.GetWindow(this);
                    mainWindow.GetWeighing();

                }
            }
            catch (Exception ex)
            {
                _dialogAlert.showSimpleDialogAlert(Common.Language.getInfo("message_error_load_information"));
            }
        }
    }
}
