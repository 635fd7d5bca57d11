/*
 * Lists products in a grid bound to the catalog manager passed in, and hands row picks and the add
 * button to the hosting MainWindow, which opens the detail view for an existing or a new product.
 * Column headers are filled from language keys once, in the constructor, while the data context is
 * only set when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Services;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class Products : UserControl
    {
        private IManagerFileCatalogs _managerFileCatalogs { get; set; }

        /// <summary>
        /// The catalog manager is kept here but only becomes the DataContext in UC_Loaded, so the
        /// grid's bindings stay empty until the control is loaded.
        /// </summary>
        public Products(IManagerFileCatalogs managerFileCatalogs)
        {
            InitializeComponent();
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;
            _managerFileCatalogs = managerFileCatalogs;
            HeaderName.Header = Common.Language.getInfo("general_name");
            HeaderCode.Header = Common.Language.getInfo("general_codes");
            HeaderTheoreticalWeight.Header = Common.Language.getInfo("general_theoretical_weight");
            HeaderQuantityAvailable.Header = Common.Language.getInfo("general_quantity_available");
            HeaderQuantityOnHand.Header = Common.Language.getInfo("general_quantity_on_hand");
            HeaderDate.Header = Common.Language.getInfo("general_date");
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        { }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DataContext = this._managerFileCatalogs;
            }
            catch (Exception ex)
            {
                String message = ex.Message;
            }
        }

        private void dgProducts_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // A click on the tick cell marks the row for the Delete action and does not open it.
            if (dgProducts.CurrentColumn == HeaderCheck)
            {
                return;
            }
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            try
            {
                // SelectedItem is cast straight to ProductList; idProduct is a string, so a null
                // id gives 0 and nothing opens, while text that is not an integer throws and shows
                // the send-information error.
                ProductList product = (ProductList)dgProducts.SelectedItem;
                if (product != null)
                {
                    int idProduct = product.idProduct != null ? int.Parse(product.idProduct) : 0;
                    if (idProduct > 0)
                    {
                        mainWindow.ProductDetail(idProduct);
                    }
                }
            }
            catch (Exception ex)
            {
                String message = ex.Message;
                mainWindow.showMessage(Common.Language.getInfo("message_error_send_information"));
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow finds the window hosting this control, and the cast takes it to be
            // MainWindow.
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            mainWindow.NewProductDetail();
        }
    }
}
