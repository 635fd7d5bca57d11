/*
 * Lists inventories in a grid. LoadInfo fetches and deserializes the inventory list and adds a
 * copy of each entry as a row. Selecting a row with a positive id asks the main window to open its
 * warehouses. loadLanguage applies the localized search hint, button tooltip and text, and column
 * headers.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// Lógica de interacción para Inventories.xaml
    /// </summary>
    public partial class Inventories : UserControl
    {
        /// <summary>
        /// Keeps the full deserialized list from the last successful load, while the grid holds
        /// separate copies.
        /// </summary>
        private ObservableCollection<Inventory>? _inventories;

        public Inventories()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the inventory grid from the repository. A failed request, a null response or a
        /// non-success code leaves the grid empty.
        /// </summary>
        public async void LoadInfo()
        {
            // The grid is emptied before the request, so it stays empty while the call is awaited.
            // ItemsSource is nulled first because Items cannot be changed while a source is bound.
            dgInventories.ItemsSource = null;
            dgInventories.Items.Clear();

            try
            {
                ResponseDataGeneric<List<Inventory>>? dataResultAp = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Inventory>>>(await InventoryRepository.inventories());

                if (dataResultAp?.code == Common.Common.CODE_SUCCESS)
                {
                    _inventories = new ObservableCollection<Inventory>(dataResultAp.data);

                    foreach (Inventory item in _inventories)
                    {
                        // Each copy is given only id, name and last update.
                        dgInventories.Items.Add(new Inventory
                        {
                            InventoryId = item.InventoryId,
                            InventoryName = item.InventoryName,
                            LastUpdate = item.LastUpdate,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        private void dgInventories_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // The window is resolved before the try so the catch can use it for the message. The
            // cast assumes the control is hosted in MainWindow.
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);

            try
            {
                // The explicit cast throws for a selected item that is not an Inventory, and the
                // catch turns that into a localized error message.
                Inventory? inventory = (Inventory?)dgInventories.SelectedItem;
                if (inventory != null)
                {
                    // Only positive ids navigate. A row with id 0 or below is deselected instead,
                    // so nothing opens.
                    if (inventory.InventoryId > 0)
                    {
                        mainWindow.Warehouses(inventory.InventoryId);
                    }
                    else
                    {
                        dgInventories.SelectedItems.Clear();
                    }
                }
            }
            catch (Exception)
            {
                mainWindow.showMessage(Common.Language.getInfo("message_error_send_information"));
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
        }


        public void loadLanguage()
        {

            // Text is set only here, not in the constructor, so these labels keep their XAML
            // values until this method runs. The search hint uses the MaterialDesign HintAssist
            // attached property.
            HintAssist.SetHint(Search, Common.Language.getInfo("general_search"));

            //Add ToolTip to buttons
            btnAdd.ToolTip = Common.Language.getInfo("general_new");
            txtBtnAdd.Text = Common.Language.getInfo("general_new");

            //Add language to table
            txtInventoryName.Header = Common.Language.getInfo("title_inventory");
            txtDate.Header = Common.Language.getInfo("general_date");
        }
    }
}
