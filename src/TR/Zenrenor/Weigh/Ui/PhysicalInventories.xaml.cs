/*
 * Lists physical inventories under localized column headers and opens the audit view for the row
 * the user picks. A new view model is built on every Loaded event. Picking a row stores its id in
 * the shared Common.Common.ID_PHYSICAL_INVENTORY before the main window switches views. The add
 * button asks the main window to start a new inventory.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class PhysicalInventories : UserControl
    {
        public PhysicalInventories()
        {
            InitializeComponent();


            this.Loaded += UC_Loaded;
            this.Unloaded += UC_Unloaded;

            HeaderName.Header = Common.Language.getInfo("general_name");
            HeaderStartDate.Header = Common.Language.getInfo("message_start_date");
            HeaderEndDate.Header = Common.Language.getInfo("message_end_date");

        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure here is dropped, so the control is left without this view model.
                this.DataContext = new Viewmodels.PhysicalInventoriesViewModel();
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }
        }

        private void dg_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var mainWindow = (MainWindow)Window.GetWindow(this);

            try
            {
                Models.PhysicalInventoryAuditory curr = (Models.PhysicalInventoryAuditory)dgPhysicalInventories.SelectedItem;
                if (curr == null)
                    return;

                // A null id becomes 0 and is ignored. "12" gives 12 and opens that audit, while a
                // non-numeric id throws into the catch and shows the send error.
                var idInventory = curr.idInventoryAuditory != null ? int.Parse(curr.idInventoryAuditory) : 0;

                if (idInventory > 0)
                {
                    Common.Common.ID_PHYSICAL_INVENTORY = idInventory;
                    mainWindow.PhysicalInventoryAuditory();
                }
            }
            catch (Exception ex)
            {

                _ = ex.Message;
                mainWindow.showMessage(Common.Language.getInfo("message_error_send_information"));
            } 
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Window.GetWindow(this)).showStartPhysicalInventory();
        }
    }
}
