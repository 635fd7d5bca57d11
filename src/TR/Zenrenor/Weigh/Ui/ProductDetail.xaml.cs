/*
 * Builds a WPF form for creating or editing one product. LoadInfoNewProduct and
 * LoadInfoProductDetail fill the text boxes, rebuild the combo boxes from the tare list and, when
 * editing, select the stored values. Loaded creates a serial scale controller whose data events
 * write the scale weight into vWeigh, and Unloaded disconnects it. Each combo box holds display
 * strings, and a matching dictionary maps those strings back to ids when btnNew_Click builds the
 * Product and posts it, after first storing a chosen picture as a file record if there is one.
 * btnSample_Click subtracts the selected tare from the weight and divides by the piece count to
 * get a weight per piece.
 */
using AP.Data.Transfer.Common;
using AP.Data.Transfer.Controllers;
using AP.Data.Transfer.Models;
using AP.Data.Transfer.Sdk.Services;
using AP.Data.Transfer.Services;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// Lógica de interacción para ProductDetail.xaml
    /// </summary>
    public partial class ProductDetail : UserControl
    {
        /// <summary>
        /// Created on every Loaded event and disconnected and dropped on Unloaded, so it is null
        /// before the first load and after each unload; btnReadScale_Click uses ?. for that case.
        /// </summary>
        public APSerialPortController serialController;

        public APSocketController socketController;

        /// <summary>
        /// Fetched again by btnNew_Click at the start of each save.
        /// </summary>
        public Task<List<ProductList>> allProducts { get; set; }

        public ObservableCollection<ProductList> _products { get; set; }

        /// <summary>
        /// Tare records from the last successful LoadCombobox; SelectCombobox walks them to find
        /// the entry whose id matches, and Unloaded sets this to null.
        /// </summary>
        private ObservableCollection<Models.Tare> _tares;
        private ProductRepository productRepository = new ProductRepository();
        private FileRepository fileRepository = new FileRepository();
        /// <summary>
        /// Each dictionary maps a combo box's display text to the id it stands for, since the combo
        /// boxes hold plain strings; LoadCombobox clears and refills them together with their combo
        /// boxes, so keys stay unique and Add never meets an existing key.
        /// </summary>
        private Dictionary<string, int> dictionaryCategory = new Dictionary<string, int>();
        private Dictionary<string, int> dictionaryInventory = new Dictionary<string, int>();
        private Dictionary<string, int> dictionaryWarehouse = new Dictionary<string, int>();
        private Dictionary<string, int> dictionaryTare = new Dictionary<string, int>();
        private Dictionary<string, int> dictionaryProductType = new Dictionary<string, int>();
        private Dictionary<string, int> dictionaryBusinessUnit = new Dictionary<string, int>();

        /// <summary>
        /// File name of a picture chosen in StackPanelAddImage_Click; empty means no new picture.
        /// vPathBitMap holds the full path the picture was picked from.
        /// </summary>
        public string vImage = "";
        public string vPathBitMap = "";
        /// <summary>
        /// ID_ZERO while creating, the loaded product's id while editing; btnNew_Click sends it as
        /// idProduct.
        /// </summary>
        public int idProductSave = Common.Common.ID_ZERO;
        /// <summary>
        /// Set only from a loaded product's detail and sent as InventoryItemId on save.
        /// </summary>
        private int idInventoryItem;
        /// <summary>
        /// File id saved with the product when no new picture is picked: ID_FILE_TYPE_DEFAULT for a
        /// new product or for one whose detail had no idFile.
        /// </summary>
        private int idFileSave = Common.Common.ID_FILE_TYPE_DEFAULT;

        public ProductDetail()
        {
            InitializeComponent();
            // Hooking Loaded and Unloaded ties the scale connection to the control's presence in
            // the window rather than to construction, so it is rebuilt each time the control is
            // shown again.
            Loaded += new RoutedEventHandler(Communication_Loaded);
            Unloaded += new RoutedEventHandler(Communication_Unloaded);
        }

        private void Communication_Unloaded(object sender, RoutedEventArgs e)
        {
            // ?. covers an Unloaded that follows a failed Loaded, where the controller may never
            // have been assigned.
            serialController?.Disconnect();
            // Limpiar referencia
            serialController = null;
            // With _tares null, SelectCombobox skips tare matching until LoadCombobox fills it
            // again.
            _tares = null;
        }

        private async void Communication_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The factory result is cast to the serial controller type; if the factory or the
                // cast throws, the catch shows the load-error message and the remaining steps are
                // skipped.
                serialController = (APSerialPortController)APCommunicationFactory.GetCommunication(CommunicationType.SerialPort, FirmwareVersion.V2);
                // Scale readings arrive through this event; the four events hooked below only
                // write to Trace.
                serialController.NewSerialPortDataRecieved += new EventHandler<APSerialPortDataEventArgs>(SerialPortController_NewSerialPortDataRecieved);

                serialController.OnScaleStatus += ScaleStatus;
                serialController.OnCheckNetwork += CheckNetwork;
                serialController.OnSecurityPermission += SecurityPermission;
                serialController.OnSocketClosed += SocketClose;

                // The piece count starts at 1 each time the control loads.
                resetSample();
            }
            catch (Exception ex)
            {
                MainWindow parent = (MainWindow)Window.GetWindow(this);
                parent.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        private void SerialPortController_NewSerialPortDataRecieved(object? sender, APSerialPortDataEventArgs e)
        {
            try
            {
                // The event may be raised off the UI thread, so Task.Run hands it off at once and
                // Dispatcher.Invoke moves the TextBox write onto the UI thread, where WPF controls
                // must be touched. Each reading replaces whatever is in vWeigh. The catch only
                // sees failures in starting the task, not in the update it runs.
                _ = Task.Run(() =>
                {
                    Dispatcher.Invoke(async () =>
                    {
                        this.vWeigh.Text = e.Scale.weight;
                    });
                });
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Resets every field to blank or zero and idProductSave to ID_ZERO, so btnNew_Click sends
        /// ID_ZERO as idProduct.
        /// </summary>
        public void LoadInfoNewProduct()
        {
            vCode.Text = string.Empty;
            vName.Text = string.Empty;
            vWeigh.Text = "0";
            vThickness.Text = "0";
            vWidth.Text = "0";
            vHeight.Text = "0";
            vDescription.Text = string.Empty;
            vImage = string.Empty;
            idFileSave = Common.Common.ID_FILE_TYPE_DEFAULT;
            iQuantityAvailable.Text = "0";
            iQuantityOnHand.Text = "0";
            IsEnable(true);
            // LoadCombobox runs without a SelectCombobox call, which leaves the first category and
            // the first tare selected.
            LoadCombobox();
            stackNew.Visibility = Visibility.Visible;
            idProductSave = Common.Common.ID_ZERO;
            vCode.Focus();
        }

        /// <summary>
        /// LoadInfoDetail is async void, so it returns at its first await and the fields are filled
        /// later, while idProductSave is set at once to the edited product's id.
        /// </summary>
        public void LoadInfoProductDetail(int idProduct)
        {
            LoadInfoDetail(idProduct);
            IsEnable(true);
            stackNew.Visibility = Visibility.Visible;
            idProductSave = idProduct;
            vCode.Focus();
        }

        public async void LoadInfoDetail(int idProduct)
        {
            // These defaults are used when the detail request fails. Category, inventory and
            // warehouse start at ID_ONE and the rest at ID_ZERO, and they still reach
            // SelectCombobox.
            int idCategory = Common.Common.ID_ONE;
            int idInventory = Common.Common.ID_ONE;
            int idWarehouse = Common.Common.ID_ONE;
            int idProductType = Common.Common.ID_ZERO;
            int idBusinessUnit = Common.Common.ID_ZERO;
            int idTare = Common.Common.ID_ZERO;

            var dataProduct = await ProductRepository.productDetail(idProduct);
            // A null or non-success response leaves the text boxes as they were and only reloads
            // the combo boxes.
            ResponseDataGeneric<Product> responseProductDetail = JsonConvert.DeserializeObject<ResponseDataGeneric<Product>>(dataProduct);
            if (responseProductDetail?.code == Common.Common.CODE_SUCCESS)
            {
                vCode.Text = responseProductDetail.data.vCode;
                vName.Text = responseProductDetail.data.vProductName;
                // Null numbers show as the text of ID_ZERO.
                vWeigh.Text = responseProductDetail.data.fTheoreticalWeight != null ? responseProductDetail.data.fTheoreticalWeight.ToString() : Common.Common.ID_ZERO.ToString();
                vThickness.Text = responseProductDetail.data.fThickness != null ? responseProductDetail.data.fThickness.ToString() : Common.Common.ID_ZERO.ToString();
                vWidth.Text = responseProductDetail.data.fWidth != null ? responseProductDetail.data.fWidth.ToString() : Common.Common.ID_ZERO.ToString();
                vHeight.Text = responseProductDetail.data.fHeight != null ? responseProductDetail.data.fHeight.ToString() : Common.Common.ID_ZERO.ToString();
                vDescription.Text = responseProductDetail.data.vDescription != null ? responseProductDetail.data.vDescription : "";
                vImage = string.Empty;
                // The preview goes back to the default image and vImage is cleared, so a save
                // without a new pick reuses idFileSave.
                ImageViewer1.Source = new BitmapImage(new Uri(Common.Common.IMAGE_DEFAULT_PATH, UriKind.Relative));
                // Ids arrive as strings. Null maps to ID_ZERO, and anything else goes through
                // Int32.Parse, which throws on text that is not an integer. idFile also treats an
                // empty string as missing.
                idInventory = responseProductDetail.data.idInventory != null ? Int32.Parse(responseProductDetail.data.idInventory) : Common.Common.ID_ZERO;
                idWarehouse = responseProductDetail.data.idWarehouse != null ? Int32.Parse(responseProductDetail.data.idWarehouse) : Common.Common.ID_ZERO;
                idCategory = responseProductDetail.data.iCategory != null ? Int32.Parse(responseProductDetail.data.iCategory) : Common.Common.ID_ZERO;
                idProductType = responseProductDetail.data.idProductType != null ? Int32.Parse(responseProductDetail.data.idProductType) : Common.Common.ID_ZERO;
                idBusinessUnit = responseProductDetail.data.idBusinessUnit != null ? Int32.Parse(responseProductDetail.data.idBusinessUnit) : Common.Common.ID_ZERO;
                idTare = responseProductDetail.data.idTare != null ? Int32.Parse(responseProductDetail.data.idTare) : Common.Common.ID_ZERO;
                iQuantityAvailable.Text = responseProductDetail.data.iQuantityAvailable != null ? responseProductDetail.data.iQuantityAvailable : Common.Common.ID_ZERO.ToString();
                iQuantityOnHand.Text = responseProductDetail.data.iQuantityOnHand != null ? responseProductDetail.data.iQuantityOnHand : Common.Common.ID_ZERO.ToString();
                idInventoryItem = responseProductDetail.data.idInventoryItem != null ? Int32.Parse(responseProductDetail.data.idInventoryItem) : Common.Common.ID_ZERO;
                idFileSave = !string.IsNullOrEmpty(responseProductDetail.data.idFile) ? Int32.Parse(responseProductDetail.data.idFile) : Common.Common.ID_FILE_TYPE_DEFAULT;
            }
            // The combo boxes are rebuilt only after the detail is read, and then SelectCombobox
            // applies the stored ids.
            LoadCombobox();
            SelectCombobox(idCategory, idInventory, idWarehouse, idProductType, idBusinessUnit, idTare);
        }

        /// <summary>
        /// Toggles the editable product fields together; the category, inventory and warehouse
        /// combo boxes and the quantity boxes are left as they are.
        /// </summary>
        public void IsEnable(bool IsEnable)
        {
            vCode.IsEnabled = IsEnable;
            vName.IsEnabled = IsEnable;
            vWeigh.IsEnabled = IsEnable;
            vThickness.IsEnabled = IsEnable;
            vWidth.IsEnabled = IsEnable;
            vHeight.IsEnabled = IsEnable;
            vDescription.IsEnabled = IsEnable;
            cbxProductType.IsEnabled = IsEnable;
            cbxBusinessUnit.IsEnabled = IsEnable;
            cbxTare.IsEnabled = IsEnable;
        }

        public async void LoadCombobox()
        {
            try
            {
                // Items and dictionaries are cleared together before refilling; otherwise a second
                // call would hit Dictionary.Add with a key already present and fall into the
                // catch.
                cbxCategory.Items.Clear();
                cbxInventory.Items.Clear();
                cbxWareHouse.Items.Clear();
                cbxTare.Items.Clear();
                cbxProductType.Items.Clear();
                cbxBusinessUnit.Items.Clear();
                dictionaryCategory.Clear();
                dictionaryInventory.Clear();
                dictionaryWarehouse.Clear();
                dictionaryProductType.Clear();
                dictionaryTare.Clear();
                dictionaryBusinessUnit.Clear();

                // Only tares come from the repository. The two categories are fixed in code and
                // are added even when the tare request fails.
                var data = await TareRepository.tares();
                ResponseDataGeneric<List<Models.Tare>> responseTare = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Models.Tare>>>(data);
                cbxCategory.Items.Add("Laminados");
                // Category ids are 1 and 2 in item order, which SelectCombobox relies on when it
                // uses idCategory - 1 as the index.
                this.dictionaryCategory.Add("Laminados", 1);
                cbxCategory.Items.Add("Tornilleria");
                this.dictionaryCategory.Add("Tornilleria", 2);
                if (responseTare?.code == Common.Common.CODE_SUCCESS)
                {
                    _tares = new ObservableCollection<Models.Tare>(responseTare.data);
                    foreach (Models.Tare tare in _tares)
                    {
                        // Display text is the weight, a dash, then the description; for example,
                        // weight 0.5 and description Box give "0.5-Box". GetNetWeight later reads
                        // the weight back from the part before the first dash.
                        string tareName = tare.fTare.ToString() + "-" + tare.vDescription;
                        // Two tares with the same text would collide as dictionary keys, so only
                        // the first is kept, and its id is the one saved.
                        if (!cbxTare.Items.Contains(tareName))
                        {
                            cbxTare.Items.Add(tareName);
                            // A non-numeric idTare throws here. The catch then keeps the tares
                            // added so far and skips the default selections below.
                            dictionaryTare.Add(tareName, Int32.Parse(tare.idTare));
                        }
                    }
                }

                // Selects the first category and, when any tare was loaded, the first tare.
                cbxCategory.SelectedIndex = 0;
                cbxProductType.SelectedIndex = 0;
                cbxBusinessUnit.SelectedIndex = 0;
                cbxTare.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Expects LoadCombobox to have filled the items already.
        /// </summary>
        public async void SelectCombobox(int idCategory, int idInventory, int idWarehouse, int idProductType, int idBusinessUnit, int idTare)
        {
            try
            {
                // Maps a category id to its position: id 1 selects index 0 and id 2 selects index
                // 1.
                cbxCategory.SelectedIndex = idCategory - 1;
                cbxInventory.SelectedIndex = idInventory;
                if (_tares != null)
                {
                    // The tare is matched by id rather than by position and is selected through
                    // its display text, which works because the items are those same strings. The
                    // loop does not stop early, so with equal ids the last match wins; with no
                    // match, the first-tare default stays.
                    foreach (Models.Tare tareRec in _tares)
                    {
                        string tareNameRec = tareRec.fTare.ToString() + "-" + tareRec.vDescription;
                        if (Int32.Parse(tareRec.idTare) == idTare)
                        {
                            cbxTare.SelectedValue = tareNameRec;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        private async void cbxInventory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Saves the product. If a picture was chosen, a file record is saved first and its id is
        /// used; otherwise the product keeps its file id (ID_FILE_TYPE_DEFAULT for a new one). On
        /// success the parent's product list is shown.
        /// </summary>
        private async void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow parent = (MainWindow)Window.GetWindow(this);
                // Result waits synchronously for the request before validation starts.
                allProducts = GetProducts();
                _products = new ObservableCollection<ProductList>(this.allProducts.Result.ToList<ProductList>());
                // Validation runs in order: a tare list must exist, then both quantity boxes must
                // be non-empty. Each failure shows its own message and saves nothing.
                if (cbxTare.Items.Count > 0)
                {
                    if (iQuantityAvailable.Text != "" && iQuantityOnHand.Text != "" && cbxTare.Items.Count > 0)
                    {
                        int idFile = idFileSave;

                        if (vImage != "")
                        {
                            Models.File addFile = new Models.File();
                            addFile.idFile = Common.Common.ID_ZERO;
                            addFile.idFileType = Common.Common.ID_FILE_TYPE_DEFAULT;
                            addFile.vFilename = vImage;
                            addFile.vPath = vPathBitMap;
                            addFile.iStatus = Common.Common.STATUS_SUCCESS;
                            // Timestamps are local time written as yyyy-MM-dd HH:mm:ss text.
                            addFile.dtCreation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            addFile.dtLastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            // saveFile runs before getIdFile, which is given the same record.
                            this.fileRepository.saveFile(addFile);
                            idFile = this.fileRepository.getIdFile(addFile);
                        }

                        // Throws if no tare is selected. The catch below then shows that nothing
                        // was saved.
                        int idTareSelected = this.dictionaryTare[cbxTare.SelectedValue.ToString()];
                        string idTareSelectedString = idTareSelected.ToString();

                        // Warehouse, business unit, product type and inventory are sent as fixed
                        // values. Category goes through dictionaryCategory, which throws when no
                        // category is selected, and weight, sizes and quantities are sent as the
                        // raw text of their boxes.
                        Product productAdd = new Product
                        {
                            idProduct = idProductSave.ToString(),
                            idWarehouse = "1",
                            idBusinessUnit = "1",
                            idUnit = Common.Common.ID_ONE.ToString(),
                            idProductType = "1",
                            idTare = idTareSelectedString,
                            idFile = idFile.ToString(),
                            vName = vName.Text,
                            iCategory = dictionaryCategory[cbxCategory.SelectedValue.ToString()].ToString(),
                            fTheoreticalWeight = vWeigh.Text,
                            vCode = vCode.Text,
                            fThickness = vThickness.Text,
                            fWidth = vWidth.Text,
                            fHeight = vHeight.Text,
                            vDescription = vDescription.Text,
                            iStatus = Common.Common.STATUS_SUCCESS.ToString(),
                            dtCreation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            dtLastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            InventoryId = 1.ToString(),
                            InventoryItemId = idInventoryItem.ToString(),
                            QuantityOnHand = iQuantityOnHand.Text,
                            QuantityAvailable = iQuantityAvailable.Text
                        };
                        // Only a response whose code equals CODE_SUCCESS counts as saved. A null
                        // reply shows message_not_save, and so does an unparseable one, through
                        // the catch.
                        var data = await ProductRepository.save(productAdd);
                        ResponseData? responseProduct = JsonConvert.DeserializeObject<ResponseData>(data);
                        if (responseProduct?.code == Common.Common.CODE_SUCCESS)
                        {
                            parent.Products();
                        }
                        else
                        {
                            parent.showMessage(Common.Language.getInfo("message_not_save"));
                        }
                    }
                    else
                    {
                        parent.showMessage(Common.Language.getInfo("message_select_info_inventory"));
                    }
                }
                else
                {
                    parent.showMessage(Common.Language.getInfo("message_select_tare"));
                }
               
            }
            catch (Exception ex)
            {
                ((MainWindow)Window.GetWindow(this)).showMessage(Common.Language.getInfo("message_not_save"));
            }
        }

        /// <summary>
        /// Sends the single character 'P' to the scale; any reply comes back through
        /// NewSerialPortDataRecieved into vWeigh. Nothing is sent while no controller exists.
        /// </summary>
        private void btnReadScale_Click(object sender, RoutedEventArgs e)
        {
            serialController?.Write('P');
        }

        /// <summary>
        /// Returns the data list on success and an empty list on a null or failed response.
        /// </summary>
        private static async Task<List<ProductList>> GetProducts()
        {
            var data = await ProductRepository.products(1, 1);
            ResponseDataGeneric<List<ProductList>> responseProduct = JsonConvert.DeserializeObject<ResponseDataGeneric<List<ProductList>>>(data);
            if (responseProduct?.code == Common.Common.CODE_SUCCESS)
            {
                return responseProduct.data;
            }
            return new List<ProductList>();
        }

        /// <summary>
        /// The pattern is tested on the newly typed text only, not on the whole box, so a keystroke
        /// passes when it is a digit, '.' or '+'. A multi-character input such as "12.50" passes,
        /// while "1.234" fails because at most two digits may follow the dot.
        /// </summary>
        private void vWeigh_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Same pattern and behavior as vWeigh_PreviewTextInput.
        /// </summary>
        private void vThickness_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Same pattern and behavior as vWeigh_PreviewTextInput.
        /// </summary>
        private void vWidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Same pattern and behavior as vWeigh_PreviewTextInput.
        /// </summary>
        private void vHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void StackPanelAddImage_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Configure open file dialog box
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                // The filter offers .jpg first, with an all-files fallback, so other formats can
                // still be picked.
                dlg.InitialDirectory = "c:\\";
                dlg.Filter = "Image files (*.jpg)|*.jpg|All Files (*.*)|*.*";
                dlg.RestoreDirectory = true;

                // Show open file dialog box
                var result = dlg.ShowDialog();

                // Process open file dialog box results
                if (result == true)
                {
                    var PathFile = dlg.FileName;

                    // The preview loads straight from the picked file's own path.
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(PathFile);
                    bitmap.EndInit();
                    ImageViewer1.Source = bitmap;

                    if (!System.IO.Directory.Exists(Common.Common.IMAGE_PATH))
                        System.IO.Directory.CreateDirectory(Common.Common.IMAGE_PATH);
                    //Path of the copied file
                    
                    var PathNew = "Resources\\Product\\" + dlg.SafeFileName;
                    vPathBitMap = PathFile;
                    // Decodes the picked file and saves it under Resources\Product with the same
                    // file name, a relative path resolved against the process's current directory.
                    // vImage is set only after this succeeds, so a failed copy leaves vImage
                    // unchanged and shows the error in a message box, while the preview and
                    // vPathBitMap already hold the new pick.
                    System.Drawing.Image.FromFile(PathFile).Save(PathNew);
                    vImage = dlg.SafeFileName;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The pattern is unanchored, so it only requires a digit somewhere; for a single
        /// keystroke, anything other than 0-9 is blocked.
        /// </summary>
        private void only_numbers_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// ScaleStatus, SocketClose, SecurityPermission and CheckNetwork are the controller events
        /// hooked in Communication_Loaded, and each only writes to Trace.
        /// </summary>
        private void ScaleStatus(APScale Scale)
        {
            Trace.WriteLine(Scale.message);
        }

        private void SocketClose(string Message)
        {
            Trace.WriteLine("SocketClose");
        }

        private void SecurityPermission(string Message)
        {
            Trace.WriteLine("SecurityPermission");
        }

        private void CheckNetwork(string Message)
        {
            Trace.WriteLine("CheckNetwork");
        }

        private async void Disconnect(APScale Scale)
        {
            Trace.WriteLine(Scale.message);
        }

        /// <summary>
        /// Logs the peer address; RemoteEndPoint is cast to IPEndPoint, which holds for IP sockets.
        /// </summary>
        private void Retry(Socket Client)
        {
            Trace.WriteLine(((IPEndPoint)Client.RemoteEndPoint).Address.ToString());
        }

        private void Online()
        {
            Trace.WriteLine("Online");
        }

        private void Offline(Socket Client)
        {
            Trace.WriteLine(((IPEndPoint)Client.RemoteEndPoint).Address.ToString());
        }

        private void ShowMessage(string Message)
        {
            Trace.WriteLine("ShowMessage: " + Message);
        }

        /// <summary>
        /// Sets hints, tooltips and labels from Language.getInfo keys. Units are appended in code:
        /// kg for weight, m for the three sizes and pz for piece counts.
        /// </summary>
        public void loadLanguage()
        {
            HintAssist.SetHint(vCode, Common.Language.getInfo("general_code"));
            HintAssist.SetHint(cbxCategory, Common.Language.getInfo("general_category"));
            HintAssist.SetHint(cbxInventory, Common.Language.getInfo("general_inventory"));
            HintAssist.SetHint(cbxWareHouse, Common.Language.getInfo("general_warehouse"));
            HintAssist.SetHint(vName, Common.Language.getInfo("general_name"));
            HintAssist.SetHint(cbxTare, Common.Language.getInfo("general_tare"));
            HintAssist.SetHint(cbxProductType, Common.Language.getInfo("general_product_type"));
            HintAssist.SetHint(cbxBusinessUnit, Common.Language.getInfo("general_business_unit"));
            HintAssist.SetHint(vWeigh, Common.Language.getInfo("general_theoretical_weight") + " (kg)");
            HintAssist.SetHint(vThickness, Common.Language.getInfo("general_thickness") + " (m)");
            HintAssist.SetHint(vWidth, Common.Language.getInfo("general_width") + " (m)");
            HintAssist.SetHint(vHeight, Common.Language.getInfo("general_height") + " (m)");
            HintAssist.SetHint(vDescription, Common.Language.getInfo("general_description"));
            HintAssist.SetHint(iSamples, Common.Language.getInfo("general_pieces"));
            btnSample.ToolTip = Common.Language.getInfo("general_get_sample");
            txtSample.Text = Common.Language.getInfo("general_get_sample");
            btnNew.ToolTip = Common.Language.getInfo("general_save");
            txtBtnNew.Text = Common.Language.getInfo("general_save");
            title_product.Content = Common.Language.getInfo("title_product");
            title_stock_and_inventory.Content = Common.Language.getInfo("title_stock_and_inventory");
            HintAssist.SetHint(iQuantityAvailable, Common.Language.getInfo("general_quantity_available") + " (pz)");
            HintAssist.SetHint(iQuantityOnHand, Common.Language.getInfo("general_quantity_on_hand") + " (pz)");
        }
        /// <summary>
        /// Sets the piece count back to 1; this runs at load and after each sample calculation.
        /// </summary>
        public void resetSample()
        {
            iSamples.Text = 1.ToString();
        }
        /// <summary>
        /// For example, with vWeigh 12.5, tare item "0.5-Box" and 4 pieces, GetNetWeight gives
        /// "12.00", which divided by 4 gives 3. That value replaces vWeigh, and the piece count
        /// goes back to 1.
        /// </summary>
        private void btnSample_Click(object sender, RoutedEventArgs e)
        {
            MainWindow parent = (MainWindow)Window.GetWindow(this);
            // An empty count is read as 0, and zero or a negative count gets the prompt. Text that
            // is not an integer makes int.Parse throw.
            int numberSample = iSamples.Text == "" ? 0 : int.Parse(iSamples.Text);
            if (numberSample > 0)
            {
                string netWeight = GetNetWeight();

                // GetNetWeight always returns formatted text, so the empty-string branch never
                // applies.
                float weightPerSample = (netWeight == "" ? 0 : float.Parse(netWeight)) / numberSample;
                this.vWeigh.Text = weightPerSample.ToString();
                this.resetSample();
            }
            else
            {
                parent.showMessage(Common.Language.getInfo("message_enter_number_of_sample_to_calculate")); 
            }
        }
        public string GetNetWeight()
        {
            // An empty weight reads as 0; other text goes through float.Parse with the current
            // culture.
            float grossWeightAux = vWeigh.Text != "" ? float.Parse(vWeigh.Text) : 0;
            float tareAux = 0;
            // The tare weight is the text before the first dash of the selected item, and no
            // selection gives 0. For a weight with a leading minus, such as "-1-Box", that part is
            // empty and is read as 0.
            if (this.cbxTare != null && this.cbxTare.SelectedItem != null)
            {
                string tareCompleteName = this.cbxTare.SelectedItem.ToString();
                string[] tareInfo = tareCompleteName.Split("-");
                string tareStringWeight = tareInfo[0];
                tareAux = Single.Parse(tareStringWeight == "" ? "0" : tareStringWeight);
            }
            float netWeightF = grossWeightAux - tareAux;
            // "n2" gives two decimals with group separators; for example, 1234.5 becomes
            // "1,234.50" under a culture that groups with commas, and float.Parse in
            // btnSample_Click accepts the separator back.
            string netWeightString = netWeightF.ToString("n2");
            return netWeightString;
        }
    }
}
