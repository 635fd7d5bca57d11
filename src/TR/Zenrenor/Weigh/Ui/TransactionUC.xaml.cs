/*
 * Runs a weighing screen. On load it reads the device settings, connects a serial or a socket
 * scale controller, and fills the product and tare lists from the repositories. Each reading the
 * controller raises is moved to the UI thread and turned into net weight and a piece count, using
 * the chosen tare and the product's theoretical weight. Choosing a product loads its details and
 * its active folios, and saving builds a transaction from the displayed fields and then resets the
 * form. The text boxes are shared state: values written by one handler are parsed back by
 * CalculateInfoWeightProduct, saveTransaction and btnSample_Click, and dictionaryProduct must be
 * filled by LoadProducts before a product can be selected or saved.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using TR.Zenrenor.Weigh.Repositories;
using TR.Zenrenor.Weigh.Models;
using System.Collections.ObjectModel;
using TR.Zenrenor.Weigh.Common;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Sockets;
using AP.Data.Transfer.Controllers;
using AP.Data.Transfer.Common;
using AP.Data.Transfer.Services;
using AP.Data.Transfer.Models;
using System.Diagnostics;
using System.Threading.Tasks;
using AP.Data.Transfer.Sdk.Services;
using System.Runtime.CompilerServices;
using System;
using System.Net;
using System.Windows.Media.Imaging;
using System.Reflection.PortableExecutable;
using System.Diagnostics.Contracts;
using System.Security.Policy;
using MaterialDesignThemes.Wpf;
using System.Windows.Input;

namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// Lógica de interacción para TransactionUC.xaml
    /// </summary>
    public partial class TransactionUC : UserControl
    {
        /// <summary>
        /// Only one of the two controllers is created, depending on the configured communication
        /// type; UC_Unloaded disconnects both and sets them back to null.
        /// </summary>
        public APSocketController socketController = null;
        public APSerialPortController serialController = null;
        /// <summary>
        /// Mirrors the number in iSamples; cmdDown_Click and iSamples_TextChanged keep it at 1 or
        /// more so btnSample_Click never divides by zero.
        /// </summary>
        private int countSamples = 1;
        /// <summary>
        /// Maps each "code - name" text shown in cbxCode to its parsed product id; every lookup by
        /// the selected text goes through here.
        /// </summary>
        private Dictionary<string, int> dictionaryProduct = new Dictionary<string, int>();
        public bool tareDetected = false;
        private ObservableCollection<Product> _products;
        /// <summary>
        /// Last tare list loaded; GetInfoProduct searches it by idTare to pick the matching combo
        /// entry.
        /// </summary>
        private ObservableCollection<Models.Tare> _tares;
        
        public TransactionUC()
        {
            InitializeComponent();
            // Communication is opened on every Loaded and torn down on every Unloaded, so showing
            // the control again builds new controllers.
            this.Loaded += UC_Loaded;
            this.Unloaded += UC_Unloaded;
        }

        /// <summary>
        /// Clears the form, both combo boxes and the dictionary, then asks for products of the
        /// session inventory and warehouse and for all tares. ClearInfoProduct is async void and is
        /// not awaited, so its folio request overlaps these requests. Any failure is swallowed and
        /// leaves the lists partly or wholly empty.
        /// </summary>
        public async void LoadProducts()
        {
            try
            {
                ClearInfoProduct();
                cbxCode.Items.Clear();
                cbxTare.Items.Clear();
                dictionaryProduct.Clear();
                // Both session ids go through int.Parse, so a missing or non-numeric session value
                // throws here and lands in the catch below.
                ResponseDataGeneric<List<Product>> response_products = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Product>>>(await ProductRepository.products(int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_INVENTORY)), int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_WAREHOUSE))));
                if (response_products?.code == Common.Common.CODE_SUCCESS)
                {
                    _products = new ObservableCollection<Product>(response_products.data);
                    foreach (var product in _products)
                    {
                        var text = product.vCode + " - " + product.vProductName;
                        // When two products give the same display text, only the first is listed
                        // and mapped. For example, two rows with code A1 and name Bolt give a
                        // single "A1 - Bolt" entry that points to the first id.
                        if (!dictionaryProduct.ContainsKey(text))
                        {
                            cbxCode.Items.Add(text);
                            dictionaryProduct.Add(text, int.Parse(product.idProduct));
                        }
                    }
                }
                ResponseDataGeneric<List<Models.Tare>> response_tares = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Models.Tare>>>(await TareRepository.tares());
                if (response_tares?.code == Common.Common.CODE_SUCCESS)
                {
                    _tares = new ObservableCollection<Models.Tare>(response_tares.data);
                    foreach (var tare in _tares)
                    {
                        // The "tare-description" format matters: cbxTare_SelectionChanged keeps
                        // the part before the first '-' as the tare value, and GetInfoProduct
                        // rebuilds the same string to select an entry.
                        var _text = tare.fTare + "-" + tare.vDescription;
                        if(!cbxTare.Items.Contains(_text))
                            cbxTare.Items.Add(_text);
                    }
                }
                cbxCode.Focus();
            }
            catch (Exception ex)
			{
                var Message = ex.Message;
            }
        }

        #region Init
        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disconnect is called before the reference is cleared, so the next Loaded starts from
            // fresh controllers.
            serialController?.Disconnect();
            serialController = null;
            socketController?.Disconnect();
            socketController = null;
        }
        private async void UC_Loaded(object sender, RoutedEventArgs e)
        {
            LoadCommunication();
        }
        #endregion

        /// <summary>
        /// Deserializes the settings reply twice: once as a plain Response to check the code, and
        /// once as DeviceConfigurationResponse to read the communication type. If the code is not
        /// success, the main window's settings screen opens and no products are loaded.
        /// </summary>
        public async void LoadCommunication()
        {
            try
            {
                string responseSetting = await SettingRepository.settings();
                if (JsonConvert.DeserializeObject<Response>(responseSetting).code == Common.Common.CODE_SUCCESS)
                {
                    // Any type id other than the serial one takes the Ethernet path.
                    if (int.Parse(JsonConvert.DeserializeObject<DeviceConfigurationResponse>(responseSetting).data.idCommunicationType) == Common.Common.ID_COMMUNICATION_TYPE_SERIAL)
                    {
                        LoadSerialComunication();
                    } else
                    {
                        LoadEthernetComunication();
                    }
                    // Runs after the connection setup has started; LoadProducts is async void and
                    // is not awaited.
                    LoadProducts();
                } else
                {
                    ((MainWindow)Window.GetWindow(this)).Settings();
                }
            } catch (Exception ex)
            {
                var Message = ex.Message;
            }
        }

        public void LoadEthernetComunication()
        {
            try
            {
                ///Inicializacion y funciones de Socket
                socketController = (APSocketController)APCommunicationFactory.GetCommunication(CommunicationType.Socket, FirmwareVersion.V2);
                // Every handler is attached before Init, so events raised while the controller
                // starts up reach this control.
                socketController.NewSerialPortDataRecieved += new EventHandler<APSerialPortDataEventArgs>(SocketController_NewSocketDataRecieved);
                socketController.OnShowMessage += ShowMessage;
                socketController.OnOffline += Offline;
                socketController.OnOnline += Online;
                socketController.OnRetry += Retry;
                socketController.OnDisconnect += Disconnect;
                socketController.OnCheckNetwork += CheckNetwork;
                socketController.OnSecurityPermission += SecurityPermission;
                socketController.OnSocketClosed += SocketClose;
                socketController.OnScaleStatus += ScaleStatus;
                socketController.Init(FirmwareVersion.V2);
                // The background loop has no exit condition and hands each accepted client socket
                // to Sync. An exception from AcceptAsync, for example after serverSocket is
                // closed, ends the task.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        socketController.Sync(await socketController.serverSocket.AcceptAsync());
                    }
                });
            }
            catch (Exception ex)
            {
                ((MainWindow)Window.GetWindow(this)).showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        public void LoadSerialComunication()
        {
            try
            {
                
                // The serial path attaches fewer handlers than the socket path, and its Sync takes
                // no client.
                serialController = (APSerialPortController)APCommunicationFactory.GetCommunication(CommunicationType.SerialPort, FirmwareVersion.V2);
                serialController.NewSerialPortDataRecieved += new EventHandler<APSerialPortDataEventArgs>(SerialPortController_NewSerialPortDataRecieved);                
                serialController.OnScaleStatus += ScaleStatus;
                serialController.OnCheckNetwork += CheckNetwork;
                serialController.OnSecurityPermission += SecurityPermission;
                serialController.OnSocketClosed += SocketClose;
                serialController.Sync();
                
            }
            catch (Exception ex)
            {
                ((MainWindow)Window.GetWindow(this)).showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        /// SOCKET
        private void SocketController_NewSocketDataRecieved(object sender, APSerialPortDataEventArgs e)
        {
            // Data events arrive off the UI thread; Dispatcher.Invoke is needed because
            // CalculateInfoWeightProduct writes to WPF text boxes.
            Task.Run(() =>
            {
                Dispatcher.Invoke(async () =>
                {
                    CalculateInfoWeightProduct(e.Scale.weight, e.Scale.unit);
                });
            });
        }

        private void SerialPortController_NewSerialPortDataRecieved(object sender, APSerialPortDataEventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    Dispatcher.Invoke(async () =>
                    {
                        // The serial path drops empty weight strings, while the socket path passes
                        // them on and CalculateInfoWeightProduct reads them as 0.
                        if (e.Scale.weight != "")
                        {
                            CalculateInfoWeightProduct(e.Scale.weight, e.Scale.unit);
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #region Funciones de estatus
        /// <summary>
        /// These status callbacks only write to trace output and change no state on the screen.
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

        private void Retry(Socket Client)
        {
            // RemoteEndPoint is cast to IPEndPoint only to log the client's address.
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
        #endregion

        /// <summary>
        /// Converts the reading to kilograms, subtracts the tare, and divides by the per-piece
        /// theoretical weight to get pieces. For example, weight "12.5" in kg, tare 0.5 and
        /// theoretical 0.4 give net 12.0 and 30 pieces. An empty unit counts as kg and an empty
        /// weight as 0.
        /// </summary>
        public void CalculateInfoWeightProduct(string weight, string unit)
        {
            string _unit = unit == "" ? Common.Common.UNIT_KG : unit;
            float _weight = float.Parse(weight == "" ? "0.0" : weight);
            // Unlike the weight and theoretical fields, fTare has no empty fallback, so it must
            // already hold a number.
            float _tare = float.Parse(fTare.Text);
            float _weightKG = _weight;
            float _theoreticalWeight = float.Parse(fTheoreticalWeight.Text == "" ? "0.0" : fTheoreticalWeight.Text);
            if (_unit == Common.Common.UNIT_LB)
            {
                // Only the reading is converted; the tare is subtracted as if it were already in
                // kg.
                _weightKG = _weight * (float)Common.Common.WEIGHT_LB_TO_KG;
            } else if (_unit == Common.Common.UNIT_OZ)
            {
                _weightKG = _weight * (float)Common.Common.WEIGHT_OZ_TO_KG;
            }
            float _weightNet = _weightKG - _tare;
            // A theoretical weight of 0 gives 0 pieces instead of dividing. Math.Round rounds
            // halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            int _pieces = (int)Math.Round((_theoreticalWeight ==  0 ? 0 : _weightNet / _theoreticalWeight), 0);
            // The gross field shows the raw reading in its own unit, while net weight is in kg and
            // formatted with two decimals.
            fWeight.Text = _weight.ToString();
            vUnit.Text = _unit;
            fNetWeight.Text = _weightNet.ToString("n2");
            iPieces.Text = _pieces.ToString();
        }

        /// <summary>
        /// SelectedItem is null when ClearInfoProduct resets the index to -1, so a reset loads
        /// nothing.
        /// </summary>
        private void cbxCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (sender as ComboBox).SelectedItem as string;
            if(selectedItem != null)
            {
                GetInfoProduct(dictionaryProduct[selectedItem]);
            }
        }

        /// <summary>
        /// Writes the part before the first '-' into fTare, so "1.5-Pallet" gives "1.5". A cleared
        /// selection snaps back to the first entry, which fires this handler again with that entry.
        /// </summary>
        private async void cbxTare_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (sender as ComboBox).SelectedItem as string;
            if (selectedItem != null)
            {
                fTare.Text = selectedItem.Split('-')[0];
            } else
            {
                cbxTare.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Asks for the next folio, then blanks the product fields, resets both combo boxes and the
        /// sample count, and hides the grid and total. Errors are swallowed, so a failed folio
        /// request stops the reset part way.
        /// </summary>
        public async void ClearInfoProduct()
        {
            try
            {
                ResponseDataGeneric<string> nextFolio = JsonConvert.DeserializeObject<ResponseDataGeneric<string>>(await TransactionRepository.nextFolio());
                if (nextFolio?.code == Common.Common.CODE_SUCCESS)
                {
                    vNewFolio.Content = nextFolio.data;
                }
                vName.Text = string.Empty;
                vProductType.Text = string.Empty;
                vBusinessUnit.Text = string.Empty;
                
                fTheoreticalWeight.Text = string.Empty;
                fThickness.Text = string.Empty;
                fWidth.Text = string.Empty;
                vDescription.Text = string.Empty;
                vComment.Text = string.Empty;

                cbxCode.SelectedIndex = -1;
                // Selecting index 0 fires cbxTare_SelectionChanged, which fills fTare from the
                // first tare entry if there is one.
                cbxTare.SelectedIndex = 0;
                resetSample();
                // ItemsSource is cleared first because WPF does not allow Items to be modified
                // while ItemsSource is set.
                dgTransactions.ItemsSource = null;
                dgTransactions.Items.Clear();
                dgTransactions.Visibility = Visibility.Hidden;
                contTotal.Visibility = Visibility.Hidden;

                ImageViewer1.Source = new BitmapImage(new Uri(Common.Common.IMAGE_DEFAULT_PATH, UriKind.Relative));
            } catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Fills the detail fields for one product, then loads its active folios into the grid.
        /// Each folio's net weight is summed into the pending total, and the grid and total are
        /// shown only when there is something to show.
        /// </summary>
        public async void GetInfoProduct(int idProduct)
        {
            try
            {
                ResponseDataGeneric<Product> responseProduct = JsonConvert.DeserializeObject<ResponseDataGeneric<Product>>(await TransactionRepository.products(idProduct));
                if (responseProduct?.code == Common.Common.CODE_SUCCESS)
                {
                    vName.Text = responseProduct.data.vName;
                    vProductType.Text = responseProduct.data.vProductType;
                    vBusinessUnit.Text = responseProduct.data.vBusinessUnit;
                    fTheoreticalWeight.Text = responseProduct.data.fTheoreticalWeight;
                    fThickness.Text = responseProduct.data.fThickness;
                    fWidth.Text = responseProduct.data.vSize;
                    // fTare is set from the product, but setting cbxTare.SelectedValue next can
                    // fire cbxTare_SelectionChanged and replace it with the tare entry's value.
                    // With no matching tare the value is null, which can send the combo back to
                    // index 0.
                    fTare.Text = responseProduct.data.fTare;
                    Models.Tare productTare = _tares?.FirstOrDefault(t => t.idTare == responseProduct.data.idTare);
                    cbxTare.SelectedValue = productTare == null ? null : productTare.fTare + "-" + productTare.vDescription;
                    vDescription.Text = "";
                    ImageViewer1.Source = new BitmapImage(new Uri(Common.Common.IMAGE_DEFAULT_PATH, UriKind.Relative));
                }

                // A new product always starts from a single sample.
                resetSample();
                dgTransactions.ItemsSource = null;
                dgTransactions.Items.Clear();
                int count = 0;
                float fTotalPendingWeigh = 0;
                var productFoliosResponse = await ProductRepository.activeFolios(idProduct);
                if (JsonConvert.DeserializeObject<Response>(productFoliosResponse)?.code == Common.Common.CODE_SUCCESS)
                {
                    var data = JsonConvert.DeserializeObject<ProductActiveFolioResponse>(productFoliosResponse).data;
                    // Each fNetWeight string is parsed with float.Parse; for example, folios of
                    // 12.5 and 7.5 show "20 Kg" as the total.
                    for (int item = 0; item < data.Length; item++)
                    {
                        var folio = data[item];
                        dgTransactions.Items.Add(new Models.Transaction
                        {
                            Folio = folio.vFolio,
                            Creation = folio.dtCreation,
                            NetWeight = float.Parse(folio.fNetWeight)
                        });
                        fTotalPendingWeigh += float.Parse(folio.fNetWeight);
                        count++;
                    }
                }
                iTotalPendingWeigh.Text = fTotalPendingWeigh.ToString() + " Kg";
                contTotal.Visibility = (fTotalPendingWeigh != 0) ? Visibility.Visible : Visibility.Hidden;
                if (count == 0)
                {
                    dgTransactions.Visibility = Visibility.Hidden;
                }
                else
                {
                    dgTransactions.Visibility = Visibility.Visible;
                }
            } catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Picking a folio row asks for confirmation. Yes saves the current reading under that
        /// folio as SECOND_STEP; No clears the selection, which fires this handler again with a
        /// null item that the check skips.
        /// </summary>
        private void dgTransactions_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                var transaction = (Models.Transaction)dgTransactions.SelectedItem;
                if (transaction != null)
                {
                    if (MessageBox.Show(Common.Language.getInfo("message_close_transaction"), transaction.Folio, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        saveTransaction(transaction.Folio, Common.Common.SECOND_STEP);
                    } else
                    {
                        dgTransactions.SelectedItems.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                ((MainWindow)Window.GetWindow(this)).showMessage(Common.Language.getInfo("message_error_send_information"));
            }
        }

        private async void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Warehouser profiles save with step ID_ZERO and every other profile with FIRST_STEP,
            // always under the next folio shown in vNewFolio.
            int iStep = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER_PROFILE)) == Common.Common.ID_USER_PROFILE_WAREHOUSER ? Common.Common.ID_ZERO : Common.Common.FIRST_STEP;
            saveTransaction(vNewFolio.Content.ToString(), iStep);
        }

        /// <summary>
        /// Saves only when the theoretical weight is above 0 and Validation.CreateTransaction
        /// accepts the two combo indexes and the piece count. It stores the theoretical weight on
        /// the product, builds the transaction from the displayed values, reports the result
        /// through the main window, and resets the form.
        /// </summary>
        public async void saveTransaction(string vFolio, int iStep)
        {
            var main = (MainWindow)Window.GetWindow(this);
            float fTheoreticalWeight = this.fTheoreticalWeight.Text != "" ? float.Parse(this.fTheoreticalWeight.Text) : 0;
            if (fTheoreticalWeight > 0)
            {
                // iPieces.Text is parsed before validation, so a non-numeric piece count throws
                // here.
                if (Common.Validation.CreateTransaction(cbxCode.SelectedIndex, cbxTare.SelectedIndex, int.Parse(iPieces.Text)))
                {

                    // The chosen product text is kept so the same product can be selected again
                    // once the form has been reset.
                    string str_cbxCode = cbxCode.SelectedValue.ToString();
                    Models.Product product = new Models.Product();
                    int productId = dictionaryProduct[cbxCode.SelectedValue.ToString()];
                    product.idProduct = productId.ToString();
                    product.fTheoreticalWeight = fTheoreticalWeight.ToString();

                    // Not awaited; this update runs separately from the transaction save below and
                    // its result is not checked.
                    ProductRepository.saveTheoreticalWeight(product);

                    Models.Transaction transaction = new Models.Transaction();
                    transaction.TransactionId = Common.Common.ID_ZERO;
                    transaction.UserId = Common.Common.ID_USER_DEFAULT;
                    transaction.ProductId = dictionaryProduct[cbxCode.SelectedValue.ToString()];
                    transaction.TransactionType = Common.Common.TRANSACTION_TYPE_INPUT.ToString();
                    // The weights come back from the displayed text, so the net weight carries the
                    // two-decimal rounding of the "n2" format.
                    transaction.Weight = float.Parse(fWeight.Text);
                    transaction.Tare = float.Parse(fTare.Text);
                    transaction.NetWeight = float.Parse(fNetWeight.Text);
                    transaction.TotalPieces = int.Parse(iPieces.Text);
                    transaction.Comment = vComment.Text;
                    transaction.Folio = vFolio;
                    transaction.Step = iStep;
                    transaction.Status = Common.Common.STATUS_SUCCESS;
                    // Both timestamps use local time as "yyyy-MM-dd HH:mm:ss".
                    transaction.Creation = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    transaction.LastUpdate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    Response response = JsonConvert.DeserializeObject<Response>(await TransactionRepository.save(transaction));
                    if(response?.code == Common.Common.CODE_SUCCESS)
                    {
                        main.showMessage(Common.Language.getInfo("message_save_successfully"));
                    } else
                    {
                        main.showMessage(Common.Language.getInfo("message_not_save"));
                    }

                    ClearInfoProduct();
                    cbxCode.SelectedItem = str_cbxCode;
                    cbxCode.Focus();
                }
                else
                {
                    main.showMessage(Common.Language.getInfo("message_enter_all_information"));
                }
            } else
            {
                main.showMessage(Common.Language.getInfo("message_select_theorical_weight"));
            }            
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            // Opens the product detail only when Validation.GoToProductDetail accepts the current
            // code index; the id comes from the same text-to-id map.
            if (Common.Validation.GoToProductDetail(cbxCode.SelectedIndex))
            {
                mainWindow.ProductDetail(dictionaryProduct[cbxCode.SelectedValue.ToString()]);
            } else
            {
                mainWindow.showMessage(Common.Language.getInfo("message_enter_all_information"));
            }
        } 
        
        private void btnSample_Click(object sender, RoutedEventArgs e)
        {
            // Divides the net weight by the number of samples on the scale to get the weight of
            // one piece. For example, net "12.00" with 4 samples gives 3. The count then goes back
            // to 1 before the result is written.
            float fTheoretical = float.Parse(fNetWeight.Text == "" ? "0.0" : fNetWeight.Text) / int.Parse(iSamples.Text);
            resetSample();
            fTheoreticalWeight.Text = fTheoretical.ToString();
        }

        private void fTheoreticalWeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks only the text being typed (e.Text), not the whole box. A digit, '+' or '.'
            // passes and a letter is blocked, but the total number of decimals is not limited.
            Regex regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void iSamples_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows exactly one digit per keystroke, so pasted or multi-character input is
            // rejected.
            Regex regex = new Regex("^[0-9]$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Sets every label, hint, tooltip and grid header from the current language keys; call it
        /// again after the language changes.
        /// </summary>
        public void loadLanguage()
        {
            cbxCode.SetValue(HintAssist.HintProperty, Common.Language.getInfo("general_codes"));
            btnAdd.ToolTip = Common.Language.getInfo("general_edit");
            txtBtnAdd.Text = Common.Language.getInfo("general_edit");
            txtSize.Text = Common.Language.getInfo("general_size");
            txtThickness.Text = Common.Language.getInfo("general_thickness");
            txtTheoreticalWeight.Text = Common.Language.getInfo("general_theoretical_weight");
            iSamples.SetValue(HintAssist.HintProperty, Common.Language.getInfo("general_samples"));
            vComment.SetValue(HintAssist.HintProperty, Common.Language.getInfo("general_comment"));
            txtDate.Content = Common.Language.getInfo("general_date");
            txtFolio.Content = Common.Language.getInfo("general_folio");
            txtGrossWeight.Text = Common.Language.getInfo("general_gross_weight");
            txtTare.Text = Common.Language.getInfo("general_tare");
            txtNetWeight.Text = Common.Language.getInfo("general_net_weight");
            txtPieces.Text = Common.Language.getInfo("general_pieces");
            txtFolioDG.Header = Common.Language.getInfo("general_folio");
            txtDateDG.Header = Common.Language.getInfo("general_date");
            txtNetWeightDG.Header = Common.Language.getInfo("general_net_weight");
            txtTotal.Text = Common.Language.getInfo("general_total");
            btnNew.ToolTip = Common.Language.getInfo("general_new_folio");
            txtBtnNewFolio.Text = Common.Language.getInfo("general_new_folio");
            btnSample.ToolTip = Common.Language.getInfo("general_get_sample");
            txtSample.Text = Common.Language.getInfo("general_get_sample");
        }

        public void cmdUp_Click(object sender, RoutedEventArgs e)
        {
            // There is no upper limit on the sample count.
            countSamples++;
            iSamples.Text = countSamples.ToString();
        }

        public void cmdDown_Click(object sender, RoutedEventArgs e)
        {  
            // Never goes below 1.
            if(countSamples >= 2)
            {
                countSamples--;
            }
            iSamples.Text = countSamples.ToString();
        }

        public void iSamples_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while InitializeComponent is still running, before the iSamples
            // field is assigned.
            if (iSamples == null)
            {
                return;
            }
            // Keeps countSamples in step with whatever is typed in the box; an empty box or 0 puts
            // the last count back, so the sample never divides by zero.
            if (!int.TryParse(iSamples.Text, out int typedSamples) || typedSamples < 1)
            {
                // Writing Text here fires this handler again with a valid value, which then takes
                // the else branch.
                iSamples.Text = countSamples.ToString();
            }
            else
            {
                countSamples = typedSamples;
            }
        }

        /// <summary>
        /// Setting Text to "1" already updates countSamples through iSamples_TextChanged; the
        /// explicit assignment keeps the two in step.
        /// </summary>
        public void resetSample()
        {
            iSamples.Text = "1";
            countSamples = 1;
        }
    }
}
