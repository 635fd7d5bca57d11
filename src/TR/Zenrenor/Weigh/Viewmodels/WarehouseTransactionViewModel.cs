/*
 * Drives a weighing screen: the user picks a product and a tare, a scale streams readings over a
 * serial link, and the result is either saved as an inbound or outbound warehouse transaction or
 * handed back through IWeighingResult. The constructor synchronously loads the product and tare
 * lists, selects the first tare, creates the serial controller, subscribes to its events and calls
 * Sync. Each scale reading updates the unit and gross weight, then the net weight (gross in kg
 * minus the selected tare) and the piece count (net divided by the weight per piece). Selecting a
 * product fetches its detail, including a stored weight per piece and tare; GetTheoreticalWeight
 * can instead derive the weight per piece from the current net weight and the Samples count. Save
 * validates, then either reports the reading or gets the next folio, sends the weight per piece
 * and posts the transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using AP.Data.Transfer.Models;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using TR.Zenrenor.Weigh.Services;
using AP.Data.Transfer.Services;
using AP.Data.Transfer.Common;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AP.Data.Transfer.Controllers;

namespace TR.Zenrenor.Weigh.Viewmodels;

public class WarehouseTransactionViewModel : BaseViewModel
{
    #region commands
    public ICommand SaveCommand { get; }
    public ICommand GetTheoreticalWeightCommand { get; }
    public ICommand CommunicationDisconectCommand { get; }
    public ICommand UpSampleCommand { get; }
    public ICommand DownSampleCommand { get; }
    /// <summary>
    /// Created in the constructor and set to null by CommunicationDisconect; scale readings arrive
    /// through its NewSerialPortDataRecieved event.
    /// </summary>
    public APSerialPortController serialController = null;
    #endregion

    #region properties
    private string _productName;
    public string ProductName
    {
        get
        {
            return this._productName;
        }
        set
        {
            this._productName = value;
            this.OnPropertyChanged("ProductName");
        }
    }
    
    private string _productType;
    public string ProductType
    {
        get
        {
            return this._productType;
        }
        set
        {
            this._productType = value;
            this.OnPropertyChanged("ProductType");
        }
    }
    
    private string _size;
    public string Size
    {
        get
        {
            return this._size;
        }
        set
        {
            this._size = value;
            this.OnPropertyChanged("Size");
        }
    }

    private string _quantityAvailable;
    public string QuantityAvailable
    {
        get
        {
            return this._quantityAvailable;
        }
        set
        {
            this._quantityAvailable = value;
            this.OnPropertyChanged("QuantityAvailable");
        }
    } 
    
    private string _thickness;
    public string Thickness
    {
        get
        {
            return this._thickness;
        }
        set
        {
            this._thickness = value;
            this.OnPropertyChanged("Thickness");
        }
    }
    
    private string _businessUnit;
    public string BusinessUnit
    {
        get
        {
            return this._businessUnit;
        }
        set
        {
            this._businessUnit = value;
            this.OnPropertyChanged("BusinessUnit");
        }
    }

    private string _txtTxtSize = Language.getInfo("general_size") + " (m)";
    public string TxtSize
    {
        get
        {
            return this._txtTxtSize;
        }
        set
        {
            this._txtTxtSize = value;
            this.OnPropertyChanged("TxtSize");
        }
    }

    private string _txtTxtSelectCode = Language.getInfo("general_codes");
    public string TxtSelectCode
    {
        get
        {
            return this._txtTxtSelectCode;
        }
        set
        {
            this._txtTxtSelectCode = value;
            this.OnPropertyChanged("TxtSelectCode");
        }
    }
    
    private string _txtTxtThickness = Language.getInfo("general_thickness") + " (m)";
    public string TxtThickness
    {
        get
        {
            return this._txtTxtThickness;
        }
        set
        {
            this._txtTxtThickness = value;
            this.OnPropertyChanged("TxtThickness");
        }
    }
    
    /// <summary>
    /// Replace turns the encoded line break "&amp;#10;" in the localized text into a real newline
    /// so the label spans two lines.
    /// </summary>
    private string _txtTheoreticalWeight = Language.getInfo("general_theoretical_weight_per_piece").Replace("&#10;", "\n") + " (kg)";
    public string TxtTheoreticalWeight
    {
        get
        {
            return this._txtTheoreticalWeight;
        }
        set
        {
            this._txtTheoreticalWeight = value;
            this.OnPropertyChanged("TxtTheoreticalWeight");
        }
    }

    private string _txtTxtGrossWeight = Language.getInfo("general_gross_weight");
    public string TxtGrossWeight
    {
        get
        {
            return this._txtTxtGrossWeight;
        }
        set
        {
            this._txtTxtGrossWeight = value;
            this.OnPropertyChanged("TxtGrossWeight");
        }
    }
    
    private string _txtTxtFolio = Language.getInfo("general_folio");
    public string TxtFolio
    {
        get
        {
            return this._txtTxtFolio;
        }
        set
        {
            this._txtTxtFolio = value;
            this.OnPropertyChanged("TxtFolio");
        }
    }
    
    private string _txtTxtTare = Language.getInfo("general_tare");
    public string TxtTare
    {
        get
        {
            return this._txtTxtTare;
        }
        set
        {
            this._txtTxtTare = value;
            this.OnPropertyChanged("TxtTare");
        }
    }
    
    
    private string _txtTxtNetWeight = Language.getInfo("general_net_weight");
    public string TxtNetWeight
    {
        get
        {
            return this._txtTxtNetWeight;
        }
        set
        {
            this._txtTxtNetWeight = value;
            this.OnPropertyChanged("TxtNetWeight");
        }
    }
    
    private string _txtTxtPieces = Language.getInfo("general_pieces");
    public string TxtPieces
    {
        get
        {
            return this._txtTxtPieces;
        }
        set
        {
            this._txtTxtPieces = value;
            this.OnPropertyChanged("TxtPieces");
        }
    }
    
    private string _txtTxtQuantityAvailable = Language.getInfo("general_pieces");
    public string TxtQuantityAvailable
    {
        get
        {
            return this._txtTxtQuantityAvailable;
        }
        set
        {
            this._txtTxtQuantityAvailable = value;
            this.OnPropertyChanged("TxtQuantityAvailable");
        }
    }
    
    private string _txtTxtInput = Language.getInfo("general_input");
    public string TxtInput
    {
        get
        {
            return this._txtTxtInput;
        }
        set
        {
            this._txtTxtInput = value;
            this.OnPropertyChanged("TxtInput");
        }
    }
    
    private string _txtTxtOutput = Language.getInfo("general_output");
    public string TxtOutput
    {
        get
        {
            return this._txtTxtOutput;
        }
        set
        {
            this._txtTxtOutput = value;
            this.OnPropertyChanged("TxtOutput");
        }
    }

    /// <summary>
    /// Weight per piece in kg, kept as text; filled from the product detail or by
    /// GetTheoreticalWeight, read by GetPieces and sent by Save. An empty string gives zero pieces.
    /// </summary>
    private string _theoreticalWeight;
    public string TheoreticalWeight
    {
        get
        {
            return this._theoreticalWeight;
        }
        set
        {
            this._theoreticalWeight = value;
            this.OnPropertyChanged("TheoreticalWeight");
        }
    }
     
    private int _idProduct;
    public int IdProduct
    {
        get
        {
            return this._idProduct;
        }
        set
        {
            this._idProduct = value;
            this.OnPropertyChanged("IdProduct");
        }
    }
    
    private string _description;
    public string Description
    {
        get
        {
            return this._description;
        }
        set
        {
            this._description = value;
            this.OnPropertyChanged("Description");
        }
    }
    
    private string _folio;
    public string Folio
    {
        get
        {
            return this._folio;
        }
        set
        {
            this._folio = value;
            this.OnPropertyChanged("Folio");
        }
    }
    
    private string _unit;
    public string UnitScale
    {
        get
        {
            return this._unit;
        }
        set
        {
            this._unit = value;
            this.OnPropertyChanged("UnitScale");
        }
    }
    
    private string _weight;
    public string Weight
    {
        get
        {
            return this._weight;
        }
        set
        {
            this._weight = value;
            this.OnPropertyChanged("Weight");
        }
    }
    
    private string _netWeight;
    public string NetWeight
    {
        get
        {
            return this._netWeight;
        }
        set
        {
            this._netWeight = value;
            this.OnPropertyChanged("NetWeight");
        }
    }
    
    private int _pieces;
    public int Pieces
    {
        get
        {
            return this._pieces;
        }
        set
        {
            this._pieces = value;
            this.OnPropertyChanged("Pieces");
        }
    }
    
    /// <summary>
    /// Backing field for FilterText.
    /// </summary>
    private string _filterText;
    
    /// <summary>
    /// Number of pieces placed on the scale for sampling, kept as text; it starts at "1" and goes
    /// back to "1" after a product change or a weight-per-piece calculation.
    /// </summary>
    private string _samples = "1";
    public string Samples
    {
        get
        {
            return this._samples;
        }
        set
        {
            this._samples = value;
            this.OnPropertyChanged("Samples");
        }
    }
    
    private string _txtSamples = Language.getInfo("general_get_sample");
    public string TxtSamples
    {
        get
        {
            return this._txtSamples;
        }
        set
        {
            this._txtSamples = value;
            this.OnPropertyChanged("TxtSamples");
        }
    }
    
    /// <summary>
    /// The constructor blocks on the Result of these load tasks; afterwards the tasks stay only as
    /// completed values.
    /// </summary>
    public Task<List<ProductList>> allProducts { get; set; }
    public ObservableCollection<ProductList> _products { get; set; }
    public Task<List<Tare>> allTares { get; set; }
    public ObservableCollection<Tare> Tares { get; set; }
    /// <summary>
    /// Replaced on each product selection; SelectedProductDetail reads its Result right away.
    /// </summary>
    public Task<Product> productDetail { get; set; }

    public string FilterText
    {
        get { return _filterText; }
        set
        {
            _filterText = value;
            OnPropertyChanged("FilterText");
            ApplyFilter();
        }
    }
    
    private ObservableCollection<ProductList> _filteredProducts;
    
    public ObservableCollection<ProductList> Products
    {
        get { return _filteredProducts; }
        private set
        {
            _filteredProducts = value;
            OnPropertyChanged("Products");
        }
    }
    
    private ProductList _selectedProduct;
    public ProductList SelectedProduct
    {
        get
        {
            return _selectedProduct;
        }
        set
        {
            _selectedProduct = value;
            OnPropertyChanged("SelectedProduct");
            // The detail lookup runs inside the setter, so a bound selection change waits for the
            // product reply.
            SelectedProductDetail();
        }
    }

    private Tare _selectedTare;
    public Tare SelectedTare
    {
        get
        {
            return _selectedTare;
        }
        set
        {
            _selectedTare = value;
            OnPropertyChanged("SelectedTare");
            // Changing the tare does not recompute NetWeight; the next scale reading uses the new
            // tare.
            SelectedTareDetail();
        }
    }
    
    /// <summary>
    /// Chooses TRANSACTION_TYPE_OUTPUT over TRANSACTION_TYPE_INPUT when Save builds the
    /// transaction.
    /// </summary>
    private bool _isOutput;
    public bool IsOutput
    {
        get
        {
            return this._isOutput;
        }
        set
        {
            this._isOutput = value;
            this.OnPropertyChanged("IsOutput");
        }
    }

    private IDialogAlert _dialogAlert;
    private IWeighingResult _weighingResult;
    #endregion

    /// <summary>
    /// Loading and scale setup happen before the commands and the dialog service are assigned; an
    /// exception from a load reaches the caller wrapped in an AggregateException by Result.
    /// </summary>
    public WarehouseTransactionViewModel(IDialogAlert dialogAlert, IWeighingResult weighingResult)
    {
        _weighingResult = weighingResult;
        allProducts = GetProducts();
        _products = new ObservableCollection<ProductList>(allProducts.Result.ToList());
        // The first window holds at most 200 products that have both a code and a name.
        var pItems = _products.Where(i => i.vCode != null && i.vProductName != null).ToList();
        _filteredProducts = new ObservableCollection<ProductList>(pItems.Take(200));
        allTares = GetTares();
        Tares = new ObservableCollection<Tare>(allTares.Result.ToList());
        // Sets the backing field, so no change event is raised and SelectedTareDetail does not run
        // for this default.
        if (Tares.Count > 0){
            _selectedTare = Tares[0];
        }

        // The factory result is cast to APSerialPortController; an explicit cast throws
        // InvalidCastException if it is any other type.
        serialController = (APSerialPortController) APCommunicationFactory.GetCommunication(
            CommunicationType.SERIAL_PORT, FirmwareVersion.FirmwareV310);
        serialController.NewSerialPortDataRecieved += SerialPortController_NewSerialPortDataRecieved;
        serialController.OnScaleStatus += ScaleStatus;
        serialController.OnCheckNetwork += CheckNetwork;
        serialController.OnSecurityPermission += SecurityPermission;
        serialController.OnSocketClosed += SocketClose;
        // All handlers are attached before Sync, so any event the controller raises from then on
        // reaches them.
        serialController.Sync();
        
        // Every command wraps a parameterless method of this class.
        SaveCommand = new RelayCommand(Save);
        GetTheoreticalWeightCommand = new RelayCommand(GetTheoreticalWeight);
        CommunicationDisconectCommand = new RelayCommand(CommunicationDisconect);
        UpSampleCommand = new RelayCommand(UpSample);
        DownSampleCommand = new RelayCommand(DownSample);
        _dialogAlert = dialogAlert;
    }

    /// <summary>
    /// Scale status and the connection events below are only written to the trace output.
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
    
    /// <summary>
    /// The null-conditional makes a second call do nothing; afterwards this view model holds no
    /// controller.
    /// </summary>
    public void CommunicationDisconect()
    {
        serialController?.Disconnect();
        serialController = null;
    }

    private void SerialPortController_NewSerialPortDataRecieved(object sender, APSerialPortDataEventArgs e)
    {
        try
        {
            // The updates run on a thread-pool thread in this order: unit and weight first because
            // GetNetWeight reads both, then NetWeight because GetPieces reads it.
            Task.Run(() =>
            {
                // An empty unit from the scale defaults to kg, and an empty weight defaults to
                // "0.0".
                UnitScale = (e.Scale.unit == "") ?Common.Common.UNIT_KG : e.Scale.unit;
                Weight = (e.Scale.weight == "") ? "0.0" : e.Scale.weight;
                NetWeight = GetNetWeight();
                Pieces = GetPieces();
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }

    /// <summary>
    /// Converts the gross reading to kg when the scale reports pounds or ounces, treats any other
    /// unit as kg, subtracts the selected tare and formats the result with two decimals; e.g. 10 kg
    /// gross with tare "0.5" gives "9.50". The "n2" format uses the current culture, so group
    /// separators may appear, as in "1,234.50".
    /// </summary>
    public string GetNetWeight()
    {
        // float.Parse uses the current culture and throws on null or non-numeric text, so Weight
        // must be set before this runs.
        var weightKg = float.Parse(Weight);
        if (UnitScale == Common.Common.UNIT_LB)
        {
            weightKg = float.Parse(Weight) * (float)Common.Common.WEIGHT_LB_TO_KG;
        }
        else if (UnitScale == Common.Common.UNIT_OZ)
        {
            weightKg = float.Parse(Weight) * (float)Common.Common.WEIGHT_OZ_TO_KG;
        }
        float selectTare = 0;
        if (_selectedTare != null)
        {
            // The tare's fTare text is subtracted as a kg value.
            selectTare = float.Parse(SelectedTare.fTare);
        }

        return (weightKg - selectTare).ToString("n2");
    }

    public int GetPieces()
    {
        // A missing or empty weight per piece counts as zero, and a zero divisor yields zero pieces
        // instead of a division by zero.
        float fTheoreticalWeight = string.IsNullOrEmpty(TheoreticalWeight) ? 0:float.Parse(TheoreticalWeight);
        // NetWeight must already hold the text produced by GetNetWeight; with net "12.00" and
        // "0.25" per piece this gives 48.
        float fPieces = fTheoreticalWeight == 0 ? 0 : (float.Parse(NetWeight) / fTheoreticalWeight);
        // Math.Round uses banker's rounding by default, so 48.4 becomes 48 and exactly 2.5 becomes
        // 2.
        return (int)Math.Round(fPieces, 0);
    }
    
    #region methods
    private static async Task<List<ProductList>> GetProducts()
    {
        // GetTares and GetProductDetail handle the reply the same way: a null envelope or a
        // non-success code gives an empty result, while a network or parse exception still
        // propagates.
        var result = await ProductRepository.products(1, 1);
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<ProductList>>>(result);

        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }

        return new List<ProductList>();
    }

    private static async Task<List<Tare>> GetTares()
    {
        var result = await TareRepository.tares();
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Tare>>>(result);

        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }

        return new List<Tare>();
    }
    
    private async Task<Product> GetProductDetail(int id)
    {
        var result = await TransactionRepository.products(id);
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<Product>>(result);

        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }
        // An empty Product leaves every detail field null, and SelectedProductDetail copies those
        // values through.
        return new Product();
    }
    
    private void ApplyFilter()
    {
        try
        {
            if (_products == null)
            {
                return;
            }

            // An empty filter shows the first 200 loaded products in load order, without the code
            // and name check.
            if (string.IsNullOrEmpty(_filterText))
            {
                Products = new ObservableCollection<ProductList>(_products.Take(200));
            }
            else
            {

                // string.Contains(string) compares ordinally and is case-sensitive, so "abc" does
                // not find "ABC"; matches are not capped at 200.
                var filteredItems = _products.Where(i => i.vCode != null && i.vProductName != null).ToList()
                    .Where(i => i.vCode.Contains(_filterText) || i.vProductName.Contains(_filterText)).ToList();
                Products = new ObservableCollection<ProductList>(filteredItems);
            }
        }
        catch (Exception ex)
        {
            string error = ex.Message;
        }
    }
    
    private void SelectedProductDetail()
    {
        try
        {
            // Clearing the selection leaves the previous product's fields and weight per piece in
            // place.
            if (SelectedProduct == null)
            {
                return;
            }
            // idProduct arrives as text; a null id becomes 0, which Save treats as no product
            // chosen.
            IdProduct = SelectedProduct.idProduct != null ? Int32.Parse(SelectedProduct.idProduct):0;
            Description = SelectedProduct.Description != null ? SelectedProduct.Description:string.Empty;
            // The lookup is awaited through Result, so this method blocks until the reply arrives.
            productDetail = GetProductDetail(IdProduct);
            ProductName = productDetail.Result.vProductName;
            ProductType = productDetail.Result.vProductType;
            Size = productDetail.Result.vSize;
            QuantityAvailable = productDetail.Result.iQuantityAvailable;
            Thickness = productDetail.Result.fThickness != null ? productDetail.Result.fThickness:"";
            BusinessUnit = productDetail.Result.vBusinessUnit;
            // A missing weight per piece becomes an empty string, which GetPieces counts as zero.
            TheoreticalWeight = productDetail.Result.fTheoreticalWeight != null ? productDetail.Result.fTheoreticalWeight:"";
            if (Tares.Count > 0)
            {
                // Assigning through the SelectedTare setter also runs SelectedTareDetail. First
                // throws if no tare has the product's idTare, and the catch then skips the rest,
                // including the Samples reset.
                SelectedTare = Tares.Where(t => t.idTare == productDetail.Result.idTare).First();
            }

            // A new product starts sampling from one piece.
            Samples = "1";
        }
        catch (Exception ex)
        {
            string error = ex.Message;
        }
    }

    private void SelectedTareDetail()
    {
        try
        {
            if (SelectedTare == null)
            {
                return;
            }

            if (SelectedTare.idTare != null)
            {
                var idTare = Int32.Parse(SelectedTare.idTare);
            }
        }
        catch (Exception ex)
        {
            string error = ex.Message;
        }
    }

    /// <summary>
    /// Samples must hold an integer; the text is parsed, raised by one and written back, e.g. "3"
    /// becomes "4", with no upper limit.
    /// </summary>
    private void UpSample()
    {
        int sample = int.Parse(Samples);
        sample++;
        Samples = sample.ToString();
    }

    /// <summary>
    /// Never goes below one: "2" becomes "1", and "1" stays "1".
    /// </summary>
    private void DownSample()
    {
        int sample = int.Parse(Samples);
        if (sample >= 2)
        {
            sample--; 
        }
        
        Samples = sample.ToString();
    }

    /// <summary>
    /// Divides the current net weight by the number of pieces sampled. Example: net "1.50" with
    /// Samples "3" gives 0.5 kg per piece, then Pieces becomes round(1.50 / 0.5) = 3.
    /// </summary>
    private void GetTheoreticalWeight()
    {
        // An empty or non-numeric sample count counts as zero. Zero or a negative count shows an
        // alert and does not divide.
        int samplesCount = int.TryParse(Samples, out int typedSamples) ? typedSamples : 0;
        if (samplesCount > 0)
        {
            // No scale reading yet (null) or an empty one counts as zero.
            var kg = string.IsNullOrEmpty(NetWeight) ? 0 : float.Parse(NetWeight);
            var kgPerPiece = kg / samplesCount;
            // float.ToString uses the current culture and full precision, unlike the two-decimal
            // NetWeight text.
            TheoreticalWeight = kgPerPiece.ToString();
            Pieces = GetPieces();
        }
        else
        {
            ShowAlert(Language.getInfo("message_enter_number_of_sample_to_calculate"));
        }

        // Runs in both branches, so the count also returns to "1" after the alert.
        Samples = "1";
    }

    /// <summary>
    /// The checks run in order: weight per piece, then product, then tare. Each one shows its
    /// alert and stops the save.
    /// </summary>
    private async void Save()
    {
        // Only null counts as missing here; the empty string set for a product without a weight
        // per piece passes this check.
        if (TheoreticalWeight == null)
        {
            ShowAlert(Language.getInfo("message_select_theorical_weight"));
            return;
        }

        // 0 is the initial value, and also what SelectedProductDetail sets for a product without
        // an id.
        if (IdProduct == 0)
        {
            ShowAlert(Language.getInfo("message_select_product"));
            return;
        }

        if (SelectedTare == null)
        { 
            ShowAlert(Language.getInfo("message_select_tare"));
            return;
        }

        // Opened for the physical inventory count: the weighed pieces go back to the counted row.
        if (Common.Common.isModule)
        {
            // Null readings are sent as "0", and the method returns without requesting a folio or
            // posting a transaction.
            _weighingResult.OnWeighingResult(new Weighing
            {
                weight = Weight ?? "0",
                netWeight = NetWeight ?? "0",
                pieces = Pieces.ToString(),
                tare = SelectedTare.fTare
            });
            return;
        }

        try
        {
            // On a null reply or a non-success code, Folio keeps its previous value and the save
            // still goes ahead.
            ResponseDataGeneric<string> nextFolio = JsonConvert.DeserializeObject<ResponseDataGeneric<string>>(await TransactionRepository.nextFolio());
            if (nextFolio?.code == Common.Common.CODE_SUCCESS)
            {
                Folio = nextFolio.data;
            }

            // Sends the current weight per piece for this product before the transaction is built;
            // its result is not checked.
            ProductRepository.saveTheoreticalWeight(new Product { idProduct = IdProduct.ToString(), fTheoreticalWeight = TheoreticalWeight });

            Transaction transaction = new Transaction();
            transaction.TransactionId = Common.Common.ID_ZERO;
            transaction.UserId = Common.Common.ID_USER_DEFAULT;
            transaction.ProductId = IdProduct;
            if (IsOutput)
            {
                transaction.TransactionType = Common.Common.TRANSACTION_TYPE_OUTPUT.ToString();
            }
            else
            {
                transaction.TransactionType = Common.Common.TRANSACTION_TYPE_INPUT.ToString();
            }
            // Null readings become zero; NetWeight is the culture-formatted text from
            // GetNetWeight, parsed back with the same culture.
            transaction.Weight = float.Parse(Weight ?? "0");
            transaction.Tare = float.Parse(SelectedTare.fTare);
            transaction.NetWeight = float.Parse(NetWeight ?? "0");
            transaction.TotalPieces = Pieces;
            transaction.Comment = string.Empty;
            transaction.Folio = Folio;
            transaction.Step = Common.Common.ID_ZERO;
            transaction.Status = Common.Common.STATUS_SUCCESS;
            // Creation and LastUpdate use the same local-time format, each read from the clock
            // separately.
            transaction.Creation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            transaction.LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Only CODE_SUCCESS counts as saved; a null response shows the not-saved alert.
            Response response = JsonConvert.DeserializeObject<Response>(await TransactionRepository.save(transaction));
            if (response?.code == Common.Common.CODE_SUCCESS)
            {
                ShowAlert(Language.getInfo("message_save_successfully"));
            }
            else
            {
                ShowAlert(Language.getInfo("message_not_save"));
            }
        }
        catch (Exception)
        {
            // Any exception from the folio request, parsing or the save call ends here with the
            // generic send-error alert; because Save is async void, no caller can observe it.
            ShowAlert(Language.getInfo("message_error_send_information"));
        }
    }
    
    /// <summary>
    /// _dialogAlert is assigned at the end of the constructor, so alerts can only be shown after
    /// construction finishes.
    /// </summary>
    private void ShowAlert(string message)
    {
        _dialogAlert.showSimpleDialogAlert(message);
    }
    #endregion
}
