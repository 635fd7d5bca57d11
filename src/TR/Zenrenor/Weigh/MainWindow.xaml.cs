/*
 * Runs the main window after login. It builds each screen as a control that lives as long as the
 * window, shows or hides menu entries by the session's user profile, and puts the chosen control
 * into ContentMenu. Most navigation methods follow one pattern: set a localized title, reset the
 * floating buttons and dialog panels through hideButtonAndForms, load data into the target control
 * if needed, then make it the content. One MaterialDesign dialog host, dgContent, holds several
 * panels (error message, transaction export, start and create physical inventory), and their
 * Visibility is switched so only one shows when the host opens. Export and import handlers call
 * the repositories, check the code in the JSON reply, and outside local mode download the server's
 * file to the chosen path.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Repositories;
using static System.Collections.Specialized.BitVector32;
using TR.Zenrenor.Weigh.Ui;
using TR.Zenrenor.Weigh.Models;
using Newtonsoft.Json;
using System.Windows.Controls.Primitives;
using System.Net;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Services;
using System.Windows.Forms;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.Forms.MessageBox;

namespace TR.Zenrenor.Weigh
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDialogAlert
    {
        /// <summary>
        /// Screen controls are kept as fields and reused, so each one keeps its state between
        /// visits; controls that need this window are built in the constructor instead.
        /// </summary>
        Ui.WarehouseTransaction warehouseTransaction;
        Ui.HistoryTransaction historyTransaction = new Ui.HistoryTransaction();
        Ui.HistoryTransactionDetail historyTransactionDetail = new Ui.HistoryTransactionDetail();
        Ui.TransactionUC transactionUC = new Ui.TransactionUC();
        Ui.ProductDetail productDetail = new Ui.ProductDetail();
        Ui.Samples samples;
        Ui.Inventories inventories = new Ui.Inventories();
        Ui.Warehouses warehouses = new Ui.Warehouses();
        Ui.Settings settings;

        Ui.Dashboard dashboard = new Ui.Dashboard();
        Ui.PhysicalInventories physicalInventories = new Ui.PhysicalInventories();
        Ui.PhysicalInventoryAuditory physicalInventoryAuditory;
        Ui.PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting;
        Ui.Tare tare = new Ui.Tare();
        Ui.Tares tares = new Ui.Tares();
        Ui.Products products;
        Ui.Users users = new Ui.Users();
        Ui.User user = new Ui.User();
        Models.Product _product;
        /// <summary>
        /// The same object is handed to the products control and used by Products() and the import
        /// handler, so a call through this field reaches the catalog the products screen was built
        /// with.
        /// </summary>
        Services.IManagerFileCatalogs _managerFileCatalogs;
        /// <summary>
        /// A single weighing-result view model shared by the weighing screen and the inventory
        /// accounting screen; both receive this same instance.
        /// </summary>
        IWeighingResult _weighingResult;

        public enum showSeccionMenu
        {
            Dashboard = 1,
            WarehouseTransaction = 2
        }

        /// <summary>
        /// Controls that take this window are created here, because a C# field initializer cannot
        /// refer to this. _weighingResult and _managerFileCatalogs must be assigned before the
        /// controls that receive them are built, or those controls would get null.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Loaded += Main_Loaded;
            Unloaded += Main_Unloaded;

            _weighingResult = new Viewmodels.PhysicalInventoryAuditoryAccountingViewModel(this);
            warehouseTransaction = new Ui.WarehouseTransaction(this, _weighingResult);
            physicalInventoryAuditoryAccounting = new Ui.PhysicalInventoryAuditoryAccounting(this, _weighingResult);
            physicalInventoryAuditory = new Ui.PhysicalInventoryAuditory(this);
            samples = new Ui.Samples(this, _product);
            settings = new Ui.Settings(this);
            _managerFileCatalogs = new Viewmodels.ProductsViewModel();
            products = new Ui.Products(_managerFileCatalogs);
        }

        private void Main_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Labels are loaded before the menu is chosen, so the first screen ShowMenu opens already
        /// has its localized title.
        /// </summary>
        private void Main_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                loadLanguage();
                ShowMenu();
            }
            catch (Exception ex)
            {
                // Any exception from loading labels or choosing the menu, such as a profile id
                // that int.Parse cannot read, is stopped here. The window stays open as far as it
                // had got.
                var message = ex.Message;
            }
        }

        public void ChangeTitle(string vTitle)
        {
            vTitleMain.Text = vTitle;
        }

        /// <summary>
        /// Moves the main scroll viewer back to the top, so a newly selected item is not shown at
        /// the old scroll offset.
        /// </summary>
        private void OnSelectedItemChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            MainScrollViewer.ScrollToHome();
        }

        /// <summary>
        /// Fills the header with the session's email and name, then chooses a menu by the profile
        /// id stored in the session.
        /// </summary>
        public void ShowMenu()
        {
            vUserEmail.Text = Common.Common.getSession(Common.Common.SESSION_USER_EMAIL);
            vUserName.Text = Common.Common.getSession(Common.Common.SESSION_USER_NAME);
            
            // Admin, supervisor and master share one menu; storer and warehouser each get their
            // own. Any other profile id logs out at once, which opens the login window and closes
            // this one.
            if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_ADMIN ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_SUPERVISOR ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_MASTER)
                MenuAdmin();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_STORER)
                MenuStorer();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_WAREHOUSER)
                MenuWarehouse();
            else
                Logout();
            
        }

        /// <summary>
        /// Shows every menu entry and opens the dashboard as the first screen.
        /// </summary>
        public void MenuAdmin()
        {
            Dashboard.Visibility = Visibility.Visible;
            Weighings.Visibility = Visibility.Visible;
            HistoryItem.Visibility = Visibility.Visible;
            ProductItem.Visibility = Visibility.Visible;
            TareItem.Visibility = Visibility.Visible;
            PhysicalInventoryItem.Visibility = Visibility.Visible;
            SettingsItem.Visibility = Visibility.Visible;
            UsersItem.Visibility = Visibility.Visible;
            DashboardLoad();
        }

        public void MenuStorer()
        {
            // Hidden keeps the space of the entry in the WPF layout, so the remaining entries do
            // not move up. Storers land on the weighings screen.
            Dashboard.Visibility = Visibility.Hidden;
            Weighings.Visibility = Visibility.Visible;
            HistoryItem.Visibility = Visibility.Visible;
            ProductItem.Visibility = Visibility.Hidden;
            TareItem.Visibility = Visibility.Hidden;
            PhysicalInventoryItem.Visibility = Visibility.Visible;
            SettingsItem.Visibility = Visibility.Visible;
            UsersItem.Visibility = Visibility.Hidden;
            GoToWeighings();
        }

        /// <summary>
        /// Warehousers see products and tares but not history, dashboard or users, and they also
        /// start on the weighings screen.
        /// </summary>
        public void MenuWarehouse()
        {
            Dashboard.Visibility = Visibility.Hidden;
            Weighings.Visibility = Visibility.Visible;
            HistoryItem.Visibility = Visibility.Hidden;
            ProductItem.Visibility = Visibility.Visible;
            TareItem.Visibility = Visibility.Visible;
            PhysicalInventoryItem.Visibility = Visibility.Visible;
            SettingsItem.Visibility = Visibility.Visible;
            UsersItem.Visibility = Visibility.Hidden;
            GoToWeighings();
        }

        /// <summary>
        /// Picks the weighing screen by profile. Admin-group and warehouser profiles get the
        /// warehouse transaction control; storers get the transaction control. For any other
        /// profile nothing changes.
        /// </summary>
        public void GoToWeighings()
        {
            if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_ADMIN ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_SUPERVISOR ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_MASTER)
                WarehouseTransaction();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_STORER)
                MenuWeighings();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_WAREHOUSER)
                WarehouseTransaction();            
        }

        /// <summary>
        /// Shows transactionUC, a control separate from the one WarehouseTransaction and
        /// GetWeighing use.
        /// </summary>
        public void MenuWeighings()
        {
            ChangeTitle(Common.Language.getInfo("title_weighings"));
            hideButtonAndForms();
            ContentMenu.Content = transactionUC;
        }

        public void WarehouseTransaction()
        {
            ChangeTitle(Common.Language.getInfo("title_weighings"));
            hideButtonAndForms();
            // WarehouseTransaction and GetWeighing show the same control instance. The only
            // difference is this shared flag, which is false here and true in GetWeighing, so the
            // flag must be set before the control becomes the content.
            Common.Common.isModule = false;
            ContentMenu.Content = warehouseTransaction;
        }

        /// <summary>
        /// Opens the same warehouseTransaction control with the shared flag set to true.
        /// </summary>
        public void GetWeighing()
        {
            ChangeTitle(Common.Language.getInfo("title_weighings"));
            hideButtonAndForms();
            Common.Common.isModule = true;
            ContentMenu.Content = warehouseTransaction;
        }

        /// <summary>
        /// Shows the export button next to the dashboard; showExportDashboard clears the other
        /// buttons and panels first.
        /// </summary>
        public void DashboardLoad()
        {
            ChangeTitle(Common.Language.getInfo("title_dashboard"));
            showExportDashboard();
            ContentMenu.Content = dashboard;
        }

        public void HistoryTransaction()
        {
            ChangeTitle(Common.Language.getInfo("title_history"));
            hideButtonAndForms();
            ContentMenu.Content = historyTransaction;
        }

        /// <summary>
        /// The folio is loaded into the detail control before it is shown, so the view opens with
        /// that folio's data.
        /// </summary>
        public void HistoryTransactionDetail(string folio)
        {
            ChangeTitle(Common.Language.getInfo("title_folio_detail"));
            historyTransactionDetail.LoadHistoryTransactionDetail(folio);
            hideButtonAndForms();
            ContentMenu.Content = historyTransactionDetail;
        }

        /// <summary>
        /// The import and export buttons are shown with the list, and the catalog is reloaded
        /// through the shared manager each time the screen opens.
        /// </summary>
        public void Products()
        {
            ChangeTitle(Common.Language.getInfo("title_products"));
            showImportAndExportProduct();
            ContentMenu.Content = products;
            _managerFileCatalogs.import("");
        }

        /// <summary>
        /// Resets the shared product detail control for a new product; ProductDetail reuses the
        /// same control for an existing id.
        /// </summary>
        public void NewProductDetail()
        {
            ChangeTitle(Common.Language.getInfo("title_product"));
            productDetail.LoadInfoNewProduct();
            hideButtonAndForms();
            ContentMenu.Content = productDetail;
        }

        public void ProductDetail(int idProduct)
        {
            ChangeTitle(Common.Language.getInfo("title_product"));
            productDetail.LoadInfoProductDetail(idProduct);
            hideButtonAndForms();
            ContentMenu.Content = productDetail;
        }

        /// <summary>
        /// TareAdd and TareDetail share the tare control; only the load call differs, empty form or
        /// the record for idTare.
        /// </summary>
        public void TareAdd()
        {
            ChangeTitle(Common.Language.getInfo("title_tares"));
            tare.LoadInfoTare();
            hideButtonAndForms();
            ContentMenu.Content = tare;
        }

        public void TareDetail(int idTare)
        {
            ChangeTitle(Common.Language.getInfo("title_tares"));
            tare.LoadInfoDetail(idTare);
            hideButtonAndForms();
            ContentMenu.Content = tare;
        }

        public void Tares()
        {
            ChangeTitle(Common.Language.getInfo("title_tares"));
            hideButtonAndForms();
            ContentMenu.Content = tares;
        }

        /// <summary>
        /// Uses the settings title, as the samples screen is shown with the same header as
        /// Settings.
        /// </summary>
        public void Samples()
        {
            ChangeTitle(Common.Language.getInfo("title_settings"));
            hideButtonAndForms();
            ContentMenu.Content = samples;
        }

        public void Settings()
        {
            ChangeTitle(Common.Language.getInfo("title_settings"));
            hideButtonAndForms();
            ContentMenu.Content = settings;
        }

        public void Warehouses()
        {
            ChangeTitle(Common.Language.getInfo("title_warehouses"));
            hideButtonAndForms();
            ContentMenu.Content = warehouses;
        }

        /// <summary>
        /// Loads the warehouses for the given inventory id into the shared control before showing
        /// it; the overload without an id shows the control with whatever it last held.
        /// </summary>
        public void Warehouses(int inventoryId)
        {
            ChangeTitle(Common.Language.getInfo("title_warehouses"));
            warehouses.LoadInfo(inventoryId);
            hideButtonAndForms();
            ContentMenu.Content = warehouses;
        }

        /// <summary>
        /// Loads the inventory list on every visit, unlike PhysicalInventories, which shows its
        /// control as it stands.
        /// </summary>
        public void Inventories()
        {
            ChangeTitle(Common.Language.getInfo("title_inventories"));
            inventories.LoadInfo();
            hideButtonAndForms();
            ContentMenu.Content = inventories;
        }

        public void PhysicalInventories()
        {
            ChangeTitle(Common.Language.getInfo("title_inventories"));
            hideButtonAndForms();
            ContentMenu.Content = physicalInventories;
        }

        public void PhysicalInventoryAuditory()
        {
            // The creation panel is still open in the shared dialog host, so it is closed before
            // switching to the audit view.
            dgContent.IsOpen = false;
            ChangeTitle(Common.Language.getInfo("title_physical_inventory"));
            hideButtonAndForms();
            ContentMenu.Content = physicalInventoryAuditory;
        }

        /// <summary>
        /// Storer and warehouser profiles reach this view from the physical inventory menu entry.
        /// </summary>
        public void PhysicalInventoryAuditoryAccounting()
        {
            ChangeTitle(Common.Language.getInfo("title_physical_inventory"));
            hideButtonAndForms();
            ContentMenu.Content = physicalInventoryAuditoryAccounting;
        }

        public void Users()
        {
            ChangeTitle(Common.Language.getInfo("title_users"));
            hideButtonAndForms();
            ContentMenu.Content = users;
        }

        public void UserAdd()
        {
            ChangeTitle(Common.Language.getInfo("title_user"));
            user.LoadInfo();
            hideButtonAndForms();
            ContentMenu.Content = user;
        }

        public void UserDetail(int idUser)
        {
            ChangeTitle(Common.Language.getInfo("title_user"));
            user.LoadInfoDetail(idUser);
            hideButtonAndForms();
            ContentMenu.Content = user;
        }

        /// <summary>
        /// The login window is shown before this window closes, and this window is not reused after
        /// logout.
        /// </summary>
        public void Logout()
        {
            var loginInventory = new Viewmodels.LoginInventory();
            loginInventory.showFormLogin();
            loginInventory.Show();
            this.Close();
        }

        /// <summary>
        /// Each menu entry's mouse-down handler sends the user to its screen; the weighings entry
        /// goes through GoToWeighings so the profile decides which control appears.
        /// </summary>
        private void Weighings_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GoToWeighings();
        }

        private void Dashboard_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DashboardLoad();
        }

        private void HistoryItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HistoryTransaction();
        }

        private void ProductItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Products();
        }

        private void TareItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Tares();
        }

        private void SettingsItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Settings();
        }

        private void WarehousesItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Warehouses();
        }

        private void InventoriesItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Inventories();
        }

        /// <summary>
        /// Admin-group profiles get the list of physical inventories; storers and warehousers go
        /// straight to the accounting view. Other profiles get no screen change. showInventories
        /// repeats the same routing.
        /// </summary>
        private void GoToPhysicalInventoryItem(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_ADMIN ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_SUPERVISOR ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_MASTER)
                PhysicalInventories();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_STORER)
                PhysicalInventoryAuditoryAccounting();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_WAREHOUSER)
                PhysicalInventoryAuditoryAccounting();
        }

        private void UsersItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Users();
        }

        private void LogoutItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Logout();
        }

        /// <summary>
        /// Exports transaction detail for the range picked in the calendar. If no date is selected,
        /// First() throws and the catch shows that exception's message.
        /// </summary>
        private async void btnDownloadFileTransaction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first and last selected dates become the range, formatted as year-month-day
                // strings before validation and the request.
                var vFirstDate = rangeDaysToImport.SelectedDates.First().ToString("yyyy-MM-dd");
                var vLastDate = rangeDaysToImport.SelectedDates.Last().ToString("yyyy-MM-dd");

                if (Common.Validation.ValidRangeDate(vFirstDate, vLastDate))
                {
                    // The WinForms save dialog only picks the target path; the file itself comes
                    // from the repository or, outside local mode, from a download.
                    SaveFileDialog savefile = new SaveFileDialog();
                    savefile.InitialDirectory = "C:\\";
                    savefile.Title = Common.Language.getInfo("message_select_folder_download");
                    savefile.Filter = "CSV files (*.csv)|*.csv|Excel Files|*.xls;*.xlsx";

                    if (savefile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The full path goes to the repository and, later, to the download.
                        string path = Path.GetFullPath(savefile.FileName);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        // The repository returns a JSON string that is read twice: first as a
                        // plain Response for its code, then as the export response for its data.
                        var response = await TransactionRepository.export(vFirstDate, vLastDate, path);
                        Response responseStatus = JsonConvert.DeserializeObject<Response>(response);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;

                        // The ?. guards a null deserialization result: the code then reads as null
                        // and the not-found message is shown.
                        if (responseStatus?.code == Common.Common.CODE_SUCCESS)
                        {

                            TransactionsExportResponse responseExport = JsonConvert.DeserializeObject<TransactionsExportResponse>(response);
                        // Outside local mode, data from the reply is used as the address handed to
                        // WebClient.DownloadFile, which writes the file to the chosen path. In
                        // local mode no download happens here.
                        if (!Common.Common.MODE_LOCAL)
                        {
                            using (WebClient webClient = new WebClient())
                            {
                                // Download file from Server to Local machine
                                webClient.DownloadFile(responseExport.data, path);
                            }
                        }

                            showMessage(Common.Language.getInfo("general_transactions_were_exported"));
                        }
                        else
                        {
                            showMessage(Common.Language.getInfo("message_no_transactions_were_found"));
                        }
                    }


                }
                else
                    showMessage(Common.Language.getInfo("message_select_date_range"));

                // showMessage hides contentBtn together with every other button, so the export
                // button is shown again after any message or a cancelled dialog.
                contentBtn.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                showMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the detail export, calling the totals export. On failure it shows the
        /// server's message instead of a fixed text.
        /// </summary>
        private async void btnDownloadFileTransactionTotals_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var vFirstDate = rangeDaysToImport.SelectedDates.First().ToString("yyyy-MM-dd");
                var vLastDate = rangeDaysToImport.SelectedDates.Last().ToString("yyyy-MM-dd");

                if (Common.Validation.ValidRangeDate(vFirstDate, vLastDate))
                {
                    SaveFileDialog savefile = new SaveFileDialog();
                    savefile.InitialDirectory = "C:\\";
                    savefile.Title = Common.Language.getInfo("message_select_folder_download");
                    savefile.Filter = "CSV files (*.csv)|*.csv|Excel Files|*.xls;*.xlsx";

                    if (savefile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string path = Path.GetFullPath(savefile.FileName);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        var response = await TransactionRepository.exportTotals(vFirstDate, vLastDate, path);
                        Response responseStatus = JsonConvert.DeserializeObject<Response>(response);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;

                        if (responseStatus?.code == Common.Common.CODE_SUCCESS)
                        {

                            TransactionsExportResponse responseExport = JsonConvert.DeserializeObject<TransactionsExportResponse>(response);
                            if (!Common.Common.MODE_LOCAL)
                            {
                                using (WebClient webClient = new WebClient())
                                {
                                    // Download file from Server to Local machine
                                    webClient.DownloadFile(responseExport.data, path);
                                }
                            }

                            showMessage(Common.Language.getInfo("general_transactions_were_exported"));
                        }
                        else
                        {
                            showMessage(responseStatus.message);
                        }
                    }


                }
                else
                    showMessage(Common.Language.getInfo("message_select_date_range"));

                contentBtn.Visibility = Visibility.Visible;

            }
            catch (Exception ex)
            {
                showMessage(ex.Message);
            }
        }
        
        /// <summary>
        /// Opens the export panel in the shared dialog host. The calendar is cleared and set to
        /// today, so the default range is a single day until the user picks more.
        /// </summary>
        private void btnHeader_Click(object sender, RoutedEventArgs e)
        {
            showExportDashboard();
            rangeDaysToImport.SelectedDates.Clear();
            rangeDaysToImport.SelectedDate = DateTime.Now.Date;
            dgTransactionExport.Visibility = Visibility.Visible;
            // dgTransactionExport is made visible before the host opens, because
            // hideButtonAndForms in showExportDashboard left every panel hidden.
            dgContent.ShowDialog(dgContent.DialogContent);
        }

        /// <summary>
        /// Exports the product catalog to the chosen file; the reply is handled the same way as the
        /// transaction exports, downloading the file outside local mode.
        /// </summary>
        private async void btnExportProduct_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog savefile = new SaveFileDialog();
                savefile.InitialDirectory = "C:\\";
                savefile.Title = Common.Language.getInfo("message_select_folder_download");
                savefile.Filter = "CSV files (*.csv)|*.csv|Excel Files|*.xls;*.xlsx";

                if (savefile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = Path.GetFullPath(savefile.FileName);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    var response = await ProductRepository.export(1,path);
                    Response responseStatus = JsonConvert.DeserializeObject<Response>(response);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;

                    if (responseStatus?.code == Common.Common.CODE_SUCCESS)
                    {
                        TransactionsExportResponse responseExport = JsonConvert.DeserializeObject<TransactionsExportResponse>(response);
                        if (!Common.Common.MODE_LOCAL)
                        {
                            using (WebClient webClient = new WebClient())
                            {
                                // Download file from Server to Local machine
                                webClient.DownloadFile(responseExport.data, path);
                            }
                        }

                        showMessage(Common.Language.getInfo("general_produtcs_were_exported"));
                    }
                    else
                    {
                        showMessage(responseStatus.message);
                    }

                    // Both product buttons are shown again because showMessage hid them; the catch
                    // does the same so the buttons come back after an error too.
                    contentBtnImportProduct.Visibility = Visibility.Visible;
                    contentBtnExportProduct.Visibility = Visibility.Visible;
                }

            }
            catch (Exception ex)
            {
                showMessage(ex.Message);
                contentBtnImportProduct.Visibility = Visibility.Visible;
                contentBtnExportProduct.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Uploads a product file chosen by the user and reports how many products were imported,
        /// then reloads the catalog.
        /// </summary>
        private async void btnImportProduct_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openfile = new OpenFileDialog();
                openfile.Filter = "CSV files (*.csv)|*.csv|Excel Files|*.xls;*.xlsx";
                openfile.InitialDirectory = "C:\\";

                if (openfile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (openfile.FileName != "")
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                        // The repository gets both the full path and the bare file name.
                        string pathName = Path.GetFileName(openfile.FileName);
                        int result = await ProductRepository.import(openfile.FileName, pathName);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;

                        // The count comes before the localized text; a result of 12 shows "12 "
                        // followed by the imported message.
                        showMessage(result + " " + Common.Language.getInfo("message_product_was_imported"));
                    }
                    else
                    {
                        showMessage(Common.Common.MESSAGE_ERROR_UPLOAD_FILE);
                    }
                }

                // Shown even when the dialog is cancelled, since no message ran to hide them.
                contentBtnImportProduct.Visibility = Visibility.Visible;
                contentBtnExportProduct.Visibility = Visibility.Visible;

                // Reloads the product catalog so the list reflects the import.
                _managerFileCatalogs.import("");
            }
            catch (Exception ex)
            {
                showMessage(ex.Message);
            }
        }

        /// <summary>
        /// Closes the start confirmation, clears the name box left by an earlier attempt, then
        /// opens the create panel in the same dialog host.
        /// </summary>
        private void btnStartPhysicalInventory_Click(object sender, RoutedEventArgs e)
        {
            dgContent.IsOpen = false;
            vNameCreatePhysicalInventory.Text = String.Empty;           
            showCreatePhysicalInventory();
        }

        /// <summary>
        /// Creates a physical inventory with the typed name. On success the new active inventory id
        /// is stored in shared state before the audit view opens, so that view can use it.
        /// </summary>
        private async void btnCreatePhysicalInventory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var responseJson = await PhysicalInventoryRepository.create(vNameCreatePhysicalInventory.Text);
                ResponseDataGeneric<List<Models.PhysicalInventoryAuditory>> response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Models.PhysicalInventoryAuditory>>>(responseJson);

                // Both the in-progress code and the pending-codes code show the same text. "\n" is
                // put into its placeholder as a line break; any other code shows the not-saved
                // message.
                if (response?.code == Common.Common.CODE_SUCCESS)
                {
                    Common.Common.ID_PHYSICAL_INVENTORY = await GetInventoryAuditory();
                    PhysicalInventoryAuditory();
                    // Shown after the audit view opens, because opening a view hides the message.
                    showMessage(Common.Language.getInfo("message_inventory_was_created_successfully"));
                }
                else if (response?.code == Common.Common.CODE_AUDITORY_IN_PROGRESS)
                    showMessage(string.Format(Common.Language.getInfo("message_inventory_can_not_be_created_inventory_in_proccess"), "\n"));
                else if (response?.code == Common.Common.CODE_AUDITORY_PENDING_CODES)
                    showMessage(string.Format(Common.Language.getInfo("message_inventory_can_not_be_created_inventory_in_proccess"), "\n"));
                else
                    showMessage(Common.Language.getInfo("message_not_save"));
            }
            catch (Exception ex)
            {
                showMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returns the id of the active physical inventory from the repository list. When several
        /// are active the last one in the list wins; for statuses active "4", inactive "5", active
        /// "9" it returns 9.
        /// </summary>
        static async Task<int> GetInventoryAuditory()
        {
            try
            {
                int idInventoryAuditory = 0;
                ResponseDataGeneric<List<Models.PhysicalInventoryAuditory>> physicalInventoryResponse = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Models.PhysicalInventoryAuditory>>>(await PhysicalInventoryRepository.physicalInventories());

                if (physicalInventoryResponse?.code == Common.Common.CODE_SUCCESS)
                {
                    foreach (var item in physicalInventoryResponse.data)
                    {
                        if (item.iStatus == Common.Common.VSTATUS_ACTIVE)
                        {
                            idInventoryAuditory = int.Parse(item.idInventoryAuditory);
                        }
                    }
                }
                // Returns 0 when the reply is not a success or no item is active.
                return idInventoryAuditory;
            }
            catch (Exception ex)
            {
                // A failed request or an id that int.Parse cannot read also returns 0 instead of
                // throwing.
                var message = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Resets every floating button and every panel inside the dialog host to Hidden. Each view
        /// switch and each panel opener calls this first, so only the panel it then shows is
        /// visible when the host opens.
        /// </summary>
        public void hideButtonAndForms()
        {
            contentBtn.Visibility = Visibility.Hidden;
            contentBtnImportProduct.Visibility = Visibility.Hidden;
            contentBtnExportProduct.Visibility = Visibility.Hidden;
            dgError.Visibility = Visibility.Hidden;
            dgTransactionExport.Visibility = Visibility.Hidden;
            dgStartPhysicalInventory.Visibility = Visibility.Hidden;
            dgCreatePhysicalInventory.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Clears the other panels, puts the text in the error panel and opens the shared host. It
        /// also hides the floating buttons, so callers that want them back must show them again.
        /// </summary>
        public void showMessage(string message)
        {
            hideButtonAndForms();
            msgError.Text = message;
            dgError.Visibility = Visibility.Visible;
            dgContent.ShowDialog(dgContent.DialogContent);
        }

        /// <summary>
        /// Hides everything, then shows only the dashboard export button.
        /// </summary>
        public void showExportDashboard()
        {
            hideButtonAndForms();
            contentBtn.Visibility = Visibility.Visible;
        }

        public void showImportAndExportProduct()
        {
            hideButtonAndForms();
            contentBtnImportProduct.Visibility = Visibility.Visible;
            contentBtnExportProduct.Visibility = Visibility.Visible;
        }

        public void showExportProduct()
        {
            hideButtonAndForms();
            contentBtnExportProduct.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the confirmation panel for starting a physical inventory; its yes button leads to
        /// btnStartPhysicalInventory_Click.
        /// </summary>
        public void showStartPhysicalInventory()
        {
            hideButtonAndForms();
            dgStartPhysicalInventory.Visibility = Visibility.Visible;
            dgContent.ShowDialog(dgContent.DialogContent);
        }

        /// <summary>
        /// Opens the panel where the new inventory's name is typed; its button runs
        /// btnCreatePhysicalInventory_Click.
        /// </summary>
        public void showCreatePhysicalInventory()
        {
            hideButtonAndForms();
            dgCreatePhysicalInventory.Visibility = Visibility.Visible;
            dgContent.ShowDialog(dgContent.DialogContent);
        }

        /// <summary>
        /// Only closes the host; the panel inside stays visible until the next call to
        /// hideButtonAndForms.
        /// </summary>
        private void btnCloseMessage_Click(object sender, RoutedEventArgs e)
        {
            dgContent.IsOpen = false;
        }

        /// <summary>
        /// Sets every label and tooltip of the window from language keys, then asks the child
        /// controls that have labels to do the same. It runs once, from Main_Loaded.
        /// </summary>
        public void loadLanguage()
        {
            btnHeader.ToolTip = Common.Language.getInfo("general_export");
            txtbtnHeader.Text = Common.Language.getInfo("general_export");
            btnImportProduct.ToolTip = Common.Language.getInfo("general_import");
            txtBtnImportProduct.Text = Common.Language.getInfo("general_import");
            btnExportProduct.ToolTip = Common.Language.getInfo("general_export");
            txtBtnExportProduct.Text = Common.Language.getInfo("general_export");
            
            txtDashboard.Text = Common.Language.getInfo("title_dashboard");
            txtWeighings.Text = Common.Language.getInfo("title_weighings");
            txtFolios.Text = Common.Language.getInfo("title_history");
            txtProducts.Text = Common.Language.getInfo("title_products");            
            txtTares.Text = Common.Language.getInfo("title_tares");
            txtInventories.Text = Common.Language.getInfo("title_inventories");
            txtWarehouses.Text = Common.Language.getInfo("title_warehouses");
            txtPhysicalInventory.Text = Common.Language.getInfo("title_physical_inventory");            
            txtUsers.Text = Common.Language.getInfo("title_users");
            txtSettings.Text = Common.Language.getInfo("title_settings");
            txtLogout.Text = Common.Language.getInfo("user_logout");

            export_title.Text = Common.Language.getInfo("export_title");
            // The calendar takes the default language, so its month and day names match the rest
            // of the text.
            rangeDaysToImport.Language = System.Windows.Markup.XmlLanguage.GetLanguage(Common.Common.language_default);
            btnDownloadFileTransaction.ToolTip = Common.Language.getInfo("general_download_transactions_detail");
            txtBtnDownload.Text = Common.Language.getInfo("general_download_transactions_detail");
            btnDownloadFileTransactionTotals.ToolTip = Common.Language.getInfo("general_download_transactions_totals");
            txtBtnDownloadTotals.Text = Common.Language.getInfo("general_download_transactions_totals");
            txtbtnCloseMessage.Text = Common.Language.getInfo("message_close");
            btnCloseMessage.ToolTip = Common.Language.getInfo("message_close");
            physicalInventory_title.Text = Common.Language.getInfo("message_start_new_physical_inventory");
            createPhysicalInventory_title.Text = Common.Language.getInfo("message_start_new_physical_inventory");
            // "\n" fills the placeholder in the localized text, splitting the question over two
            // lines.
            msgPhysicalInventory.Text = string.Format(Common.Language.getInfo("message_are_you_sure_to_start_physical_inventary"), "\n");
            txtbtnPICloseMessage.Text = Common.Language.getInfo("message_close");
            txtbtnCreatePICloseMessage.Text = Common.Language.getInfo("message_close");
            btnPICloseMessage.ToolTip = Common.Language.getInfo("message_close");
            btnCreatePICloseMessage.ToolTip = Common.Language.getInfo("message_close");
            txtBtnStartPhysicalInventory.Text = Common.Language.getInfo("message_yes");
            txtBtnCreatePhysicalInventory.Text = Common.Language.getInfo("message_begin");
            BtnStartPhysicalInventory.ToolTip = Common.Language.getInfo("message_begin");
            BtnCreatePhysicalInventory.ToolTip = Common.Language.getInfo("message_begin");
            // Only these child controls are refreshed here; the others are not called from this
            // method.
            dashboard.loadLanguage();
            transactionUC.loadLanguage();
            productDetail.loadLanguage();
            tare.loadLanguage();
            warehouses.loadLanguage();
            inventories.loadLanguage();
            user.loadLanguage();
        }

        /// <summary>
        /// Implements IDialogAlert by sending the text to the shared message panel, so view models
        /// and controls given this window report through the same dialog.
        /// </summary>
        public void showSimpleDialogAlert(string message)
        {
            showMessage(message);
        }

        /// <summary>
        /// Routes by profile in the same way as the physical inventory menu entry.
        /// </summary>
        public void showInventories()
        {
            if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_ADMIN ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_SUPERVISOR ||
                int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_MASTER)
                PhysicalInventories();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_STORER)
                PhysicalInventoryAuditoryAccounting();
            else if (int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_WAREHOUSER)
                PhysicalInventoryAuditoryAccounting();
        }
    }
}
