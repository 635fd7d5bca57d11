/*
 * Lists the warehouses of one inventory and filters them as the user types. LoadInfo remembers the
 * inventory id, requests its warehouses and caches them in warehouseList. Search handlers then
 * rebuild the grid from that cache without calling the server again. An empty search box or a
 * backspace instead calls LoadInfo again, which refetches the whole list for the stored inventory.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class Warehouses
    {
        /// <summary>
        /// Cache of the last successful load; the search handlers filter this list.
        /// </summary>
        List<Warehouse> warehouseList = new List<Warehouse>();
        /// <summary>
        /// Stores the inventory passed to LoadInfo, so that search handlers can reload the same
        /// list.
        /// </summary>
        public int idInventory = 0;
        public Warehouses()
        {
            InitializeComponent();
        }

        public async void LoadInfo(int inventoryId)
        {
            this.idInventory = inventoryId;
            dgWarehouses.ItemsSource = null;
            // The grid is filled through Items, so ItemsSource must be null before Items can be
            // cleared and added to.
            dgWarehouses.Items.Clear();

            ResponseDataGeneric<List<Warehouse>>? dataResult = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Warehouse>>>(await WarehouseRepository.warehouses(inventoryId));

            // If the response code is not success, the grid stays empty but warehouseList keeps
            // the previous load.
            if (dataResult?.code == Common.Common.CODE_SUCCESS)
            {
                warehouseList = dataResult.data;

                foreach (Warehouse item in warehouseList)
                {
                    // Each row is a new Warehouse carrying only the id and name.
                    dgWarehouses.Items.Add(new Warehouse { WarehouseId = item.WarehouseId, WarehouseName = item.WarehouseName });
                }
            }
        }

        private void Search_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput fires before the typed character reaches the box, so Search.Text is
            // the text before this keystroke.
            if (Search.Text != String.Empty)
            {
                dgWarehouses.ItemsSource = null;
                dgWarehouses.Items.Clear();

                foreach (var warehouse in warehouseList)
                {
                    // The match is a case-sensitive substring test on either the id or the name.
                    // For example, searching "1" keeps id 12, and searching "Nor" keeps the name
                    // "Norte".
                    if (warehouse.WarehouseId.ToString().Contains(Search.Text) || warehouse.WarehouseName.Contains(Search.Text))
                    {
                        dgWarehouses.Items.Add(new Warehouse { WarehouseId = warehouse.WarehouseId, WarehouseName = warehouse.WarehouseName });
                    }
                }
            }
            else
            {
                LoadInfo(this.idInventory);
            }
        }

        private void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // A backspace reloads from the server instead of filtering; every other key filters
            // the cache with the updated text.
            if (e.Key != Key.Back)
            {
                dgWarehouses.ItemsSource = null;
                dgWarehouses.Items.Clear();

                foreach (var warehouse in warehouseList)
                {
                    if (warehouse.WarehouseId.ToString().Contains(Search.Text) || warehouse.WarehouseName.Contains(Search.Text))
                    {
                        dgWarehouses.Items.Add(new Warehouse { WarehouseId = warehouse.WarehouseId, WarehouseName = warehouse.WarehouseName });
                    }
                }
            }
            else
            {
                LoadInfo(this.idInventory);
            }
        }

        private void dgWarehouses_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            MainWindow? mainWindow = (MainWindow?)Window.GetWindow(this);
            try
            {
                var warehouse = (Warehouse)dgWarehouses.SelectedItem;

                // Rows whose id is 0 or lower cannot stay selected and are deselected immediately.
                if (warehouse != null && warehouse.WarehouseId <= 0)
                    dgWarehouses.SelectedItems.Clear();
            }
            catch (Exception)
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_error_send_information"));
            }
        }


        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Applies the localized search hint, add-button text and warehouse column header.
        /// </summary>
        public void loadLanguage()
        {
            HintAssist.SetHint(Search, Common.Language.getInfo("general_search"));
            btnAdd.ToolTip = Common.Language.getInfo("general_add");
            txtBtnAdd.Text = Common.Language.getInfo("general_add");
            txtWarehouse.Header = Common.Language.getInfo("general_warehouse");
        }
    }
}
