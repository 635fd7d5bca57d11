/*
 * Shows one physical inventory audit, comparing theoretical and physical quantities per item, and
 * lets the user accept or decline each line. The injected dialog service has two uses: it is
 * handed to the view model built on Loaded, and it shows errors from the button handlers. Each
 * button finds its row item through its own DataContext and passes it to the view model, which
 * does the work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TR.Zenrenor.Weigh.Services;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class PhysicalInventoryAuditory : UserControl
    {

        IDialogAlert _dialogAlert;
        public PhysicalInventoryAuditory(IDialogAlert dialogAlert)
        {
            InitializeComponent();


            this.Loaded += UC_Loaded;
            this.Unloaded += UC_Unloaded;


            _dialogAlert = dialogAlert;

            HeaderCode.Header = Common.Language.getInfo("general_codes");
            HeaderName.Header = Common.Language.getInfo("general_name");
            HeaderDescription.Header = Common.Language.getInfo("general_comment");
            HeaderQuantityAvailable.Header = Common.Language.getInfo("message_theoretical_inventory");
            HeaderAccounted.Header = Common.Language.getInfo("message_physical_inventory");
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Built on each Loaded, so the view model gets the same dialog service the
                // handlers use. If construction throws, DataContext lacks this view model and the
                // handlers below skip the call through vm?.
                this.DataContext = new Viewmodels.PhysicalInventoryAuditoryViewModel(_dialogAlert);
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }
        }

        /// <summary>
        /// Declining and accepting differ only in which view model method they call; both show a
        /// failure as a send error.
        /// </summary>
        private void Declined_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                // The clicked button's DataContext is its row item. If it isn't an accounting item
                // nothing happens, and a sender that isn't a Button throws into the catch.
                var dc = btn.DataContext as Models.PhysicalInventoryAuditoryAccounting;
                if (dc != null)
                {
                    var vm = this.DataContext as Viewmodels.PhysicalInventoryAuditoryViewModel;
                    vm?.Declined(dc);
                }
            }
            catch (Exception ex)
            {
                _dialogAlert.showSimpleDialogAlert(Common.Language.getInfo("message_error_send_information"));
            }

        }

        private void Accepted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                var dc = btn.DataContext as Models.PhysicalInventoryAuditoryAccounting;
                if (dc != null)
                {
                    var vm = this.DataContext as Viewmodels.PhysicalInventoryAuditoryViewModel;
                    vm?.Accepted(dc);
                }
            }
            catch (Exception ex)
            {
                _dialogAlert.showSimpleDialogAlert(Common.Language.getInfo("message_error_send_information"));
            }
        }

    }
}
