/*
 * Drives a weighing screen: it reads live values from a serial scale, subtracts the selected tare
 * and divides by a sample count to get a per-piece weight. The constructor fills the fixed scale
 * list, loads tares synchronously, gets a serial controller from APCommunicationFactory,
 * subscribes to its events and calls Sync. Each reading sets UnitScale and Weight, then NetWeight,
 * then TheoreticalWeight, because each step parses what the step before it set. The sample count
 * is text bound to the view, stepped by two commands that never go below 1.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using AP.Data.Transfer.Common;
using AP.Data.Transfer.Controllers;
using AP.Data.Transfer.Models;
using AP.Data.Transfer.Sdk.Services;
using AP.Data.Transfer.Services;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using TR.Zenrenor.Weigh.Services;
using Language = TR.Zenrenor.Weigh.Common.Language;


namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class SamplesViewModel : BaseViewModel
    {
        private IDialogAlert _dialogAlert;
        /// <summary>
        /// Set to null by CommunicationDisconect, so a second disconnect call does nothing.
        /// </summary>
        public APSerialPortController serialController;

        public ObservableCollection<Item> Scales { get; set; }
        public Task <List<Tare>> allTares { get; set; }
        public ObservableCollection<Tare> Tares { get; set; }
        public ICommand SampleUpCommand { get; }
        public ICommand SampleDownCommand { get; }
        public ICommand CommunicationDisconectCommand { get; }
        public ICommand SaveCommand { get; }

        private string _theoreticalWeight;

        /// <summary>
        /// "&amp;#10;" is the XML line-feed entity; replacing it with "\n" lets the localized label
        /// break onto a new line.
        /// </summary>
        private string _txtTheoreticalWeight = Language.getInfo("general_theoretical_weight_per_piece").Replace("&#10;","\n") + " (kg) : ";

        public string TheoreticalWeight
        {
            get => _theoreticalWeight;
            set
            {
                _theoreticalWeight = value;
                OnPropertyChanged("TheoreticalWeight");
            }
        }
        public string TxtTheoreticalWeight
        {
            get => _txtTheoreticalWeight;
            set
            {
                _txtTheoreticalWeight = value;
                OnPropertyChanged("TxtTheoreticalWeight");
            }
        }
        private string _unit;

        public string UnitScale
        {
            get => _unit;
            set
            {
                _unit = value;
                OnPropertyChanged("UnitScale");
            }
        }

        private string _weight;

        public string Weight
        {
            get => _weight;
            set
            {
                _weight = value;
                OnPropertyChanged("Weight");
            }
        }

        private string _netWeight;

        public string NetWeight
        {
            get => _netWeight;
            set
            {
                _netWeight = value;
                OnPropertyChanged("NetWeight");
            }
        }

        private Tare? _selectedTare;

        /// <summary>
        /// Kept as text for binding; the weight and stepping methods treat an empty string as 1.
        /// </summary>
        private string _samples = "1";


        private string _txtSample = Language.getInfo("general_save");
        private Item? _selectedScale;

        private Models.Product _product;

        public SamplesViewModel(IDialogAlert dialogAlert, Models.Product product)
        {
            // Id 1 (5 kg) is selected below; the list is fixed, so First always finds it.
            Scales = new ObservableCollection<Item>() { new Item() { Id = 1, Name = "5 kg" }, new Item() { Id = 2, Name = "20 kg" }, new Item() { Id = 3, Name = "50 kg" } };

            _selectedScale = Scales.ToList().Where(i => i.Id == 1).First();

            allTares = GetTares();
            // Result blocks the constructor until the tare request completes; on a code other than
            // success the list is empty and no tare is preselected.
            Tares = new ObservableCollection<Tare>(allTares.Result);

            if(Tares.Count > 0)
            {
               _selectedTare = Tares[0];
            }

            // The factory result is cast to APSerialPortController to reach its serial-specific
            // events.
            serialController = (APSerialPortController)APCommunicationFactory.GetCommunication(CommunicationType.SERIAL, FirmwareVersion.B);
            serialController.NewSerialPortDataRecieved += SerialPortController_NewSerialPortDataRecieved;
            serialController.OnScaleStatus += ScaleStatus;
            serialController.OnCheckNetwork += CheckNetwork;
            serialController.OnSecurityPermission += SecurityPermission;
            serialController.OnSocketClosed += SocketClose;
            serialController.Sync();


            SaveCommand = new RelayCommand(Save);
            CommunicationDisconectCommand = new RelayCommand(CommunicationDisconect);

            SampleUpCommand = new RelayCommand(SampleUp);
            SampleDownCommand = new RelayCommand(SampleDown);
            _dialogAlert = dialogAlert;

            _product = product;
        }

        public TR.Zenrenor.Weigh.Models.Item? SelectedScale
        {
            get => _selectedScale;
            set
            {
                _selectedScale = value;
                OnPropertyChanged("SelectedScale");
            }
        }

        public string Samples
        {
            get => _samples;
            set
            {
                _samples = value;
                OnPropertyChanged("Samples");
            }
        }

        public string TxtSample
        {
            get => _txtSample;
            set
            {
                _txtSample = value;
                OnPropertyChanged("TxtSample");
            }
        }

        public Tare? SelectedTare
        {
            get => _selectedTare;
            set
            {
                _selectedTare = value;
                OnPropertyChanged("SelectedTare");
            }
        }

        private string _txtGrossWeight = Language.getInfo("general_gross_weight") + ": ";

        private string _txtTare = Language.getInfo("general_tare");

        private string _txtPieces = Language.getInfo("general_pieces");

        private string _txtNetWeight = Language.getInfo("general_net_weight") + ": ";

        public string TxtGrossWeight
        {
            get => _txtGrossWeight;
            set
            {
                _txtGrossWeight = value;
                OnPropertyChanged("TxtGrossWeight");
            }
        }
        public string TxtTare
        {
            get => _txtTare;
            set
            {
                _txtTare = value;
                OnPropertyChanged("TxtTare");
            }
        }

        public string TxtPieces
        {
            get => _txtPieces;
            set
            {
                _txtPieces = value;
                OnPropertyChanged("TxtPieces");
            }
        }

        public string TxtNetWeight
        {
            get => _txtNetWeight;
            set
            {
                _txtNetWeight = value;
                OnPropertyChanged("TxtNetWeight");
            }
        }
        /// <summary>
        /// Status and connection events are only written to trace output and change no state.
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
        /// Disconnects and drops the controller; a later call finds null and does nothing.
        /// </summary>
        public void CommunicationDisconect()
        {
            serialController?.Disconnect();
            serialController = null;
        }

        private void SerialPortController_NewSerialPortDataRecieved(object sender, APSerialPortDataEventArgs e)
        {
            {
                try
                {
                    // The work runs on a thread-pool task, so these setters raise PropertyChanged
                    // off the event's thread.
                    Task.Run(() =>
                    {
                        // An empty unit defaults to kilograms and an empty weight to "0.0", so the
                        // parsing below gets a number.
                        UnitScale = e.Scale.unit == "" ? Common.Common.UNIT_KG : e.Scale.unit;
                        Weight = e.Scale.weight == "" ? "0.0" : e.Scale.weight;

                        // Order matters: NetWeight reads Weight and UnitScale, and
                        // TheoreticalWeight parses NetWeight, so each must be set before the next.
                        NetWeight = GetNetWeight();

                        TheoreticalWeight = GetTheoreticalWeight();

                    });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public string GetTheoreticalWeight()
        {
            // Example: NetWeight "1.05" and Samples "3" give about 0.35. NetWeight is already
            // rounded to two decimals, so the per-piece value comes from the rounded net.
            var sample =  Samples == "" ?  1 : int.Parse(Samples);
            var net = NetWeight == "" ? 0 : float.Parse(NetWeight);
            return (net/sample).ToString();
        }
        public string GetNetWeight()
        {
            float gross = 0;

            // Weight is parsed with the current culture. Readings in lb and oz are converted to
            // kilograms with the Common factors; any other unit is taken as kilograms.
            gross = float.Parse(Weight);
            
            if (UnitScale == Common.Common.UNIT_LB)
            {
                gross = float.Parse(Weight) * (float)Common.Common.WEIGHT_LB_TO_KG;
            }
            else if (UnitScale == Common.Common.UNIT_OZ)
            {
                gross = float.Parse(Weight) * (float)Common.Common.WEIGHT_OZ_TO_KG;
            }
            
            float tare = 0;

            // With no tare selected the tare is zero, so the net equals the converted gross.
            if (_selectedTare != null)
            {
                tare = float.Parse(SelectedTare.fTare);
            }

            // Example: Weight "1.25" kg with fTare "0.20" gives 1.05, formatted "1.05". "n2" adds
            // group separators, so 1234.5 becomes "1,234.50" in en-US, and a tare above the gross
            // gives a negative net.
            return  (gross - tare).ToString("n2");
        }

        static async Task<List<Tare>> GetTares()
        {
            // Same pattern as product loading: a null result or a code other than CODE_SUCCESS
            // gives an empty list.
            var response = await TareRepository.tares();

            dynamic? data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Tare>>>(response);

            if (data?.code == Common.Common.CODE_SUCCESS)
            {
                return data.data;
            }
            return new List<Tare>();
        }

        #region Samples

        private void SampleUp()
        {
            // Example: "4" becomes "5", but an empty value becomes "1", not "2".
            var sample = Samples == "" ? 1 : int.Parse(Samples) + 1;
            Samples = sample.ToString();
        }

        private void SampleDown()
        {
            var sample = Samples == "" ? 1 : int.Parse(Samples);

            // Floors at 1: "1" stays "1", "5" becomes "4", and an empty value becomes "1".
            if (sample >= 2)
            {
                sample = sample - 1;
            }

            Samples = sample.ToString();
        }


        private void Save()
        {
            try
            {
                if(_product == null)
                {
                    ShowAlert(Language.getInfo("message_save_successfully"));
                }
                
            }
            catch (Exception e)
            {
                
            }

        }

        private void ShowAlert(string message)
        {
            _dialogAlert.showSimpleDialogAlert(message);
        }
        #endregion
    }
}
