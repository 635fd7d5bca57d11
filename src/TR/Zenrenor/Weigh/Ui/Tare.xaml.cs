/*
 * Edits one tare record: a description, a tare weight, a size and a material type picked from a
 * list fetched through MaterialTypeRepository. LoadInfoTare prepares the form for a new entry and
 * LoadInfoDetail fills it from TareRepository for an existing one; both rebuild the combo box and
 * the name-to-id dictionary, and both set idTareSave, which btnSave_Click later sends as the
 * record id. A serial scale controller is created on load and dropped on unload; its data event
 * writes the weight it carries into the tare field, and the read button writes to it. The
 * remaining handlers only write to the trace output.
 */
using AP.Data.Transfer.Common;
using AP.Data.Transfer.Controllers;
using AP.Data.Transfer.Models;
using AP.Data.Transfer.Sdk.Services;
using AP.Data.Transfer.Services;
using AP.Data.Transfer.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class Tare : UserControl
    {
        /// <summary>
        /// Created in Communication_Loaded and set back to null on unload; the read button checks
        /// for null before writing.
        /// </summary>
        public APSerialPortController serialController;
        public APSocketController socketController;
        /// <summary>
        /// The id sent with the next save: Common.ID_ZERO after LoadInfoTare, the requested id
        /// after LoadInfoDetail.
        /// </summary>
        public int idTareSave;
        private ObservableCollection<TR.Zenrenor.Weigh.Models.MaterialType> _materialTypes;

        /// <summary>
        /// Holds the fetch started by btnSave_Click; its Result is read at once, so the click waits
        /// for the whole list.
        /// </summary>
        public Task<List<Models.Tare>> allTares { get; set; } = null;

        public ObservableCollection<TR.Zenrenor.Weigh.Models.Tare> _tares { get; set; }

        /// <summary>
        /// Maps each material type name shown in the combo box to its numeric id, so a save can
        /// turn the selected name back into idMaterialType.
        /// </summary>
        private Dictionary<String, int> dictionaryMaterialType = new Dictionary<String, int>();

        public Tare()
        {
            InitializeComponent();
            Loaded += Communication_Loaded;
            Unloaded += Communication_Unloaded;
        }

        private void Communication_Unloaded(object sender, RoutedEventArgs e)
        {
            // Dropping the controller means the next Loaded builds a fresh one and subscribes its
            // events again; _materialTypes is cleared too, so a later LoadInfoDetail depends on
            // its own material fetch succeeding.
            serialController?.Disconnect();
            serialController = null;
            _materialTypes = null;
        }

        private async void Communication_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The factory result is cast to APSerialPortController for a COM link and firmware
                // R9_20; any failure while creating or subscribing shows the load error message.
                serialController = (APSerialPortController)APCommunicationFactory.GetCommunication(CommunicationType.COM, FirmwareVersion.R9_20);
                serialController.NewSerialPortDataRecieved += SerialPortController_NewSerialPortDataRecieved;
                serialController.OnScaleStatus += new APCommunicationSignal.ScaleStatus(ScaleStatus);
                serialController.OnCheckNetwork += new APCommunicationSignal.CheckNetwork(CheckNetwork);
                serialController.OnSecurityPermission += new APCommunicationSignal.SecurityPermission(SecurityPermission);
                serialController.OnSocketClosed += new APCommunicationSignal.SocketClosed(SocketClose);
            }
            catch (Exception ex)
            {
                MainWindow win = (MainWindow)Window.GetWindow(this);
                win.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
        }

        private void SerialPortController_NewSerialPortDataRecieved(object sender, APSerialPortDataEventArgs e)
        {
            try
            {
                // The event may arrive off the UI thread, so the write to fTare goes through
                // Dispatcher.Invoke; the task is not awaited, so the try only covers starting it.
                var task = Task.Run(() =>
                {
                    Dispatcher.Invoke(async () =>
                    {
                        this.fTare.Text = e.Scale.weight;
                    });
                });
            }
            catch (Exception ex)
            {
                String message = ex.Message;
            }
        }

        public async void LoadInfoTare()
        {
            try
            {
                // The combo box and the dictionary are cleared before refilling, so calling this
                // again neither duplicates items nor throws on Add.
                vDescription.Text = string.Empty;
                fTare.Text = string.Empty;
                vSize.Text = string.Empty;
                cbxMaterialType.Items.Clear();
                dictionaryMaterialType.Clear();
                var material = await MaterialTypeRepository.materialTypes();
                TR.Zenrenor.Weigh.Models.ResponseDataGeneric<List<TR.Zenrenor.Weigh.Models.MaterialType>> materialTypes = JsonConvert.DeserializeObject<TR.Zenrenor.Weigh.Models.ResponseDataGeneric<List<TR.Zenrenor.Weigh.Models.MaterialType>>>(material);
                // A null body or a non-success code leaves the list empty, and the form is still
                // reset below.
                if (materialTypes?.code == Common.Common.CODE_SUCCESS)
                {
                    _materialTypes = new ObservableCollection<TR.Zenrenor.Weigh.Models.MaterialType>(materialTypes.data);
                    foreach (TR.Zenrenor.Weigh.Models.MaterialType materialType in _materialTypes)
                    {
                        // A name repeated in the response is added once, keeping the id of its
                        // first entry; an idMaterialType that is not an integer throws and ends
                        // the load in the catch.
                        if (!dictionaryMaterialType.ContainsKey(materialType.vMaterialType))
                        {
                            cbxMaterialType.Items.Add(materialType.vMaterialType);
                            dictionaryMaterialType.Add(materialType.vMaterialType, Int32.Parse(materialType.idMaterialType));
                        }
                    }
                }
                // New entries get an editable description, the first material type selected and a
                // tare of 0.0.
                IsEnable(true);
                cbxMaterialType.SelectedIndex = 0;
                idTareSave = Common.Common.ID_ZERO;
                fTare.Text = "0.0";
            }
            catch (Exception ex)
            {
                String message = ex.Message;
            }
        }

        public void IsEnable(Boolean IsEnable)
        {
            vDescription.IsEnabled = IsEnable;
        }

        public async void LoadInfoDetail(int idTare)
        {
            // A failed fetch or parse ends in the load error message.
            cbxMaterialType.Items.Clear();
            dictionaryMaterialType.Clear();
            try
            {
                // Stays 0 if the detail call fails, which then matches no material type and leaves
                // the first one selected.
                int idMaterialType = 0;
                var response = await TareRepository.tareDetail(idTare);
                TR.Zenrenor.Weigh.Models.ResponseDataGeneric<Models.Tare> tareDetailResponse = JsonConvert.DeserializeObject<TR.Zenrenor.Weigh.Models.ResponseDataGeneric<Models.Tare>>(response);
                if (tareDetailResponse?.code == Common.Common.CODE_SUCCESS)
                {
                    vDescription.Text = tareDetailResponse.data.vDescription;
                    fTare.Text = tareDetailResponse.data.fTare;
                    vSize.Text = tareDetailResponse.data.vSize;
                    idMaterialType = int.Parse(tareDetailResponse.data.idMaterialType);
                }

                var material = await MaterialTypeRepository.materialTypes();
                TR.Zenrenor.Weigh.Models.ResponseDataGeneric<List<TR.Zenrenor.Weigh.Models.MaterialType>> materialTypes = JsonConvert.DeserializeObject<TR.Zenrenor.Weigh.Models.ResponseDataGeneric<List<TR.Zenrenor.Weigh.Models.MaterialType>>>(material);
                if (materialTypes?.code == Common.Common.CODE_SUCCESS)
                {
                    _materialTypes = new ObservableCollection<TR.Zenrenor.Weigh.Models.MaterialType>(materialTypes.data);
                    foreach (TR.Zenrenor.Weigh.Models.MaterialType materialType in _materialTypes)
                    {
                        if (!dictionaryMaterialType.ContainsKey(materialType.vMaterialType))
                        {
                            cbxMaterialType.Items.Add(materialType.vMaterialType);
                            dictionaryMaterialType.Add(materialType.vMaterialType, Int32.Parse(materialType.idMaterialType));
                        }
                    }
                }
                // Index 0 is the fallback; the loop then sets SelectedValue to the name whose id
                // matches, and if several match, the last one wins.
                cbxMaterialType.SelectedIndex = 0;
                // _materialTypes is read even when the fetch above failed, so it then holds the
                // list from an earlier load, or is null and throws into the catch.
                foreach (TR.Zenrenor.Weigh.Models.MaterialType materialType in _materialTypes.Where(p => Int32.Parse(p.idMaterialType) == idMaterialType).ToList())
                {
                    cbxMaterialType.SelectedValue = materialType.vMaterialType;
                }
            }
            catch (Exception ex)
            {
                MainWindow win = (MainWindow)Window.GetWindow(this);
                win.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
            // These two lines also run after the catch, so even a failed load leaves the
            // description locked and idTareSave set to the requested id.
            IsEnable(false);
            idTareSave = idTare;
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindow win = (MainWindow)Window.GetWindow(this);
            allTares = GetTares();
            _tares = new ObservableCollection<TR.Zenrenor.Weigh.Models.Tare>(allTares.Result.ToList());
            // With Common.APP_LIMETED set, saving is refused once the stored count reaches
            // Common.MAX_REGISTER; e.g. with a limit of 10 and 10 tares stored, even an edit of an
            // existing tare is refused, since this runs before any id check.
            if (Common.Common.APP_LIMETED && _tares.Count >= Common.Common.MAX_REGISTER)
            {
                win.showMessage(Common.Language.getInfo("message_access_limited"));
                return;
            }
            // Validation is given the combo box index, and only a passing check reaches the
            // dictionary lookup by the selected name.
            if (Common.Validation.CreateTare(vDescription.Text, fTare.Text, vSize.Text, cbxMaterialType.SelectedIndex))
            {
                // Creation and last-update times are both the current local time as yyyy-MM-dd
                // HH:mm:ss, and idTare is idTareSave as text, i.e. the id left by the last
                // LoadInfoTare or LoadInfoDetail call.
                var response = await TareRepository.save(new Models.Tare() { idTare = idTareSave.ToString(), idMaterialType = dictionaryMaterialType[cbxMaterialType.SelectedValue.ToString()].ToString(), vDescription = vDescription.Text, fTare = fTare.Text, vSize = vSize.Text, iStatus = Common.Common.STATUS_SUCCESS, dtCreation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), dtLastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                TR.Zenrenor.Weigh.Models.Response saveResponse = JsonConvert.DeserializeObject<TR.Zenrenor.Weigh.Models.Response>(response);
                if (saveResponse?.code == Common.Common.CODE_SUCCESS)
                {
                    win.Tares();
                }
                else
                {
                    win.showMessage(Common.Language.getInfo("message_not_save"));
                }
            }
            else
            {
                win.showMessage(Common.Language.getInfo("message_enter_all_information"));
            }
        }

        /// <summary>
        /// A null body or a non-success code gives an empty list, so the limit check then sees a
        /// count of 0.
        /// </summary>
        private static async Task<List<Models.Tare>> GetTares()
        {
            var response = await TareRepository.tares();
            TR.Zenrenor.Weigh.Models.ResponseDataGeneric<List<Models.Tare>> tareResponse = JsonConvert.DeserializeObject<TR.Zenrenor.Weigh.Models.ResponseDataGeneric<List<Models.Tare>>>(response);
            if (tareResponse?.code == Common.Common.CODE_SUCCESS)
            {
                return tareResponse.data;
            }
            return new List<Models.Tare>();
        }

        private void btnReadScale_Click(object sender, RoutedEventArgs e)
        {
            if (serialController != null)
            {
                // Writes the single character 'P' to the port; the form itself is only updated by
                // the data handler.
                serialController.Write('P');
            }
        }

        private void fTare_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern is tested against just the typed text, not the whole field: a digit, "+"
            // or "." each pass, while "-" or a letter is blocked.
            Regex regex = new Regex("^[+]?([0-9]{0,})*[.]?([0-9]{0,2})?$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void ScaleStatus(APScale Scale)
        {
            Trace.WriteLine(Scale.message);
        }

        private void SocketClose(String Message)
        {
            Trace.WriteLine("SocketClose");
        }

        private void SecurityPermission(String Message)
        {
            Trace.WriteLine("SecurityPermission");
        }

        private void CheckNetwork(String Message)
        {
            Trace.WriteLine("CheckNetwork");
        }

        private async void Disconnect(APScale Scale)
        {
            Trace.WriteLine(Scale.message);
        }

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

        private void ShowMessage(String Message)
        {
            Trace.WriteLine("ShowMessage: " + Message);
        }

        public void loadLanguage()
        {
            // Hint texts come from the language table, with the size labelled in metres and the
            // tare in kilograms.
            vDescription.SetValue(MaterialDesignThemes.Wpf.HintAssist.HintProperty, Common.Language.getInfo("general_description"));
            vSize.SetValue(MaterialDesignThemes.Wpf.HintAssist.HintProperty, Common.Language.getInfo("general_size") + " (m)");
            fTare.SetValue(MaterialDesignThemes.Wpf.HintAssist.HintProperty, Common.Language.getInfo("general_tare") + " (kg)");
            cbxMaterialType.SetValue(MaterialDesignThemes.Wpf.HintAssist.HintProperty, Common.Language.getInfo("general_material_type"));
            btnSave.ToolTip = Common.Language.getInfo("general_save");
            txtBtnSave.Text = Common.Language.getInfo("general_save");
        }
    }
}
