/*
 * View model for the serial-port settings screen. On construction it reads Sources\serialport.json
 * into serialPortSettings, builds fixed option lists and preselects the entries that match the
 * saved values, falling back to defaults. Changing any selected option clears scaleTested.
 * TestCommunication rewrites the JSON file and starts validation on a serial controller. The
 * controller's events then set scaleTested and the global APP_LIMETED flag. SaveSettings only
 * proceeds when every option is selected and a test has passed; it rewrites the file again, then
 * stores a DeviceConfiguration through SettingRepository.
 */
using AP.Data.Transfer.Controllers;
using AP.Data.Transfer.Models;
using AP.Data.Transfer.Services;
using AP.Data.Transfer.Sdk.Models;
using AP.Data.Transfer.Sdk.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;
using System.Windows;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using TR.Zenrenor.Weigh.Services;
using System.Linq;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept between tests so each new test can disconnect the previous controller first;
        /// CommunicationDisconect sets it back to null.
        /// </summary>
        public APSerialPortController serialController = null;

        private Item _selectedPortName;
        private Item _selectedBaudRate;
        private Item _selectedDataBit;
        private Item _selectedParity;
        private Item _selectedStopBit;
        private Item _selectedHandshake;
        private string _weight;
        /// <summary>
        /// Gate checked by SaveSettings. Only OldFirmware and NewFirmware set it true; NotScale and
        /// every Selected* setter set it false.
        /// </summary>
        public bool scaleTested = false;

        public APSerialPortSettings serialPortSettings { get; set; }
        public ObservableCollection<Item> PortNames { get; set; }
        /// <summary>
        /// Each Selected* setter clears scaleTested after raising the change, so any edit to a
        /// serial parameter after a successful test forces a new test before saving.
        /// </summary>
        public Item SelectedPortName
        {
            get
            {
                return _selectedPortName;
            }
            set
            {
                _selectedPortName = value;
                OnPropertyChanged("SelectedPortName");
                scaleTested = false;
            }
        }

        public ObservableCollection<Item> BaudRates { get; set; }
        public Item SelectedBaudRate
        {
            get
            {
                return _selectedBaudRate;
            }
            set
            {
                _selectedBaudRate = value;
                OnPropertyChanged("SelectedBaudRate");
                scaleTested = false;
            }
        }

        public ObservableCollection<Item> DataBits { get; set; }
        public Item SelectedDataBit
        {
            get
            {
                return _selectedDataBit;
            }
            set
            {
                _selectedDataBit = value;
                OnPropertyChanged("SelectedDataBit");
                scaleTested = false;
            }
        }

        public ObservableCollection<Item> Parities { get; set; }
        public Item SelectedParity
        {
            get
            {
                return _selectedParity;
            }
            set
            {
                _selectedParity = value;
                OnPropertyChanged("SelectedParity");
                scaleTested = false;
            }
        }

        public ObservableCollection<Item> StopBits { get; set; }
        public Item SelectedStopBit
        {
            get
            {
                return _selectedStopBit;
            }
            set
            {
                _selectedStopBit = value;
                OnPropertyChanged("SelectedStopBit");
                scaleTested = false;
            }
        }

        public ObservableCollection<Item> Handshakes { get; set; }
        public Item SelectedHandshake
        {
            get
            {
                return _selectedHandshake;
            }
            set
            {
                _selectedHandshake = value;
                OnPropertyChanged("SelectedHandshake");
                scaleTested = false;
            }
        }

        /// <summary>
        /// These display strings are looked up once, when the instance is created.
        /// </summary>
        private string _validateCommunication = Language.getInfo("message_validate_communication");
        public string ValidateCommunication
        {
            get { return _validateCommunication; }
            set
            {
                _validateCommunication = value;
                OnPropertyChanged("ValidateCommunication");
            }
        }

        private string _icon = Common.Common.ICON_CLOSE;
        public string Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private string _foregroundIcon = Common.Common.WHITE_COLOR;
        public string ForegroundIcon
        {
            get { return _foregroundIcon; }
            set
            {
                _foregroundIcon = value;
                OnPropertyChanged("ForegroundIcon");
            }
        }

        private string _txtSave = Language.getInfo("general_save");
        public string TxtSave
        {
            get { return _txtSave; }
            set
            {
                _txtSave = value;
                OnPropertyChanged("TxtSave");
            }
        }

        private string _txtSerialPortConnection = Language.getInfo("message_serial_port_connection");
        public string TxtSerialPortConnection
        {
            get { return _txtSerialPortConnection; }
            set
            {
                _txtSerialPortConnection = value;
                OnPropertyChanged("TxtSerialPortConnection");
            }
        }

        public string Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
                OnPropertyChanged("Weight");
            }
        }

        public ICommand SaveSettingsCommand { get; }
        public ICommand CommunicationDisconectCommand { get; }
        public ICommand TestCommunicationCommand { get; }

        private IDialogAlert _dialogAlert;
        /// <summary>
        /// LoadItems runs before _dialogAlert is assigned. That works only because nothing in
        /// LoadItems calls ShowAlert.
        /// </summary>
        public SettingsViewModel(IDialogAlert dialogAlert)
        {
            LoadItems();
            SaveSettingsCommand = new RelayCommand(SaveSettings);
            CommunicationDisconectCommand = new RelayCommand(CommunicationDisconect);
            TestCommunicationCommand = new RelayCommand(TestCommunication);
            _dialogAlert = dialogAlert;
        }
        /// <summary>
        /// Settings are loaded first because every preselection below compares against
        /// serialPortSettings. StreamReader throws if the file does not exist, and that exception
        /// leaves the constructor.
        /// </summary>
        public void LoadItems()
        {
            LoadSettings();

            // Ids are numbered from 1 in the order SerialPort.GetPortNames returns the names; they
            // only identify list positions.
            int i = 1;
            List<Item> portNames = new List<Item>();
            foreach (var portName in SerialPort.GetPortNames())
            {
                portNames.Add(new Item
                {
                    Id = i,
                    Name = portName
                });
                i++;
            }
            // With no ports found, PortNames is left as it was (null on first load) and no port is
            // selected, so a later test or save stops at the select-all-fields alert.
            if (portNames.Count > 0)
            {
                PortNames = new ObservableCollection<Item>(portNames);
                // Matching is by exact name against the saved portName. For example, a saved
                // "COM3" is preselected only if COM3 is currently present.
                List<Item> portsDevice = PortNames.Where(i => i.Name == serialPortSettings.portName).ToList();
                if (portsDevice.Count > 0)
                {
                    // The backing field is set directly rather than the property, so no
                    // PropertyChanged is raised and scaleTested is not touched during loading.
                    _selectedPortName = portsDevice.First();
                }
            }
            

            // Name is both the displayed text and the value later parsed with int.Parse in
            // SaveSettings, so every entry here must be a valid integer string.
            BaudRates = new ObservableCollection<Item>
            {
                new Item
                {
                    Id = 1,
                    Name = "9600"
                },
                new Item
                {
                    Id = 2,
                    Name = "19200"
                },
                new Item
                {
                    Id = 3,
                    Name = "38400"
                },
                new Item
                {
                    Id = 4,
                    Name = "57600"
                },
                new Item
                {
                    Id = 5,
                    Name = "115200"
                }
            };

            // The saved rate is compared by its string form. A saved 19200 selects Id 2; a value
            // not in the list, such as 4800, falls back to Id 1 ("9600").
            if (serialPortSettings.baudRate.ToString() != null)
            {
                List<Item> baudRatebyId = BaudRates.Where(i => i.Name == serialPortSettings.baudRate.ToString()).ToList();
                if (baudRatebyId.Count > 0)
                {
                    _selectedBaudRate = baudRatebyId.First();
                }
                else
                {
                    _selectedBaudRate = BaudRates.ToList().Where(i => i.Id == 1).First();
                }
            }
            else
            {
                _selectedBaudRate = BaudRates.ToList().Where(i => i.Id == 1).First();
            }

            DataBits = new ObservableCollection<Item>
            {
                new Item
                {
                    Id = 1,
                    Name = "5"
                },
                new Item
                {
                    Id = 2,
                    Name = "6"
                },
                new Item
                {
                    Id = 3,
                    Name = "7"
                },
                new Item
                {
                    Id = 4,
                    Name = "8"
                }
            };

            // A saved 7 selects Id 3 ("7"). Any unlisted value falls back to Id 4 ("8").
            if (serialPortSettings.dataBits.ToString() != null)
            {
                List<Item> dataBits = DataBits.Where(i => i.Name == serialPortSettings.dataBits.ToString()).ToList();
                if (dataBits.Count > 0)
                {
                    _selectedDataBit = dataBits.First();
                }
                else
                {
                    _selectedDataBit = DataBits.ToList().Where(i => i.Id == 4).First();
                }
            }
            else
            {
                _selectedDataBit = DataBits.ToList().Where(i => i.Id == 4).First();
            }

            Parities = new ObservableCollection<Item>
            {
                new Item
                {
                    Id = 1,
                    Name = "None"
                },
                new Item
                {
                    Id = 2,
                    Name = "Odd"
                },
                new Item
                {
                    Id = 3,
                    Name = "Even"
                },
                new Item
                {
                    Id = 4,
                    Name = "Mark"
                },
                new Item
                {
                    Id = 5,
                    Name = "Space"
                }
            };

            // Parity is compared as a raw string, so case must match exactly: "none" does not
            // match "None" and falls back to Id 4 ("Mark").
            if (serialPortSettings.parity != null)
            {
                List<Item> parity = Parities.Where(i => i.Name == serialPortSettings.parity).ToList();
                if (parity.Count > 0)
                {
                    _selectedParity = parity.First();
                }
                else
                {
                    _selectedParity = Parities.ToList().Where(i => i.Id == 4).First();
                }
            }
            else
            {
                _selectedParity = Parities.ToList().Where(i => i.Id == 4).First();
            }

            // The names follow the System.IO.Ports enum member names. SaveSettings stores the Id,
            // not the name, so "One" is saved as 2. The fallback is Id 2 ("One").
            StopBits = new ObservableCollection<Item>
            {
                new Item
                {
                    Id = 1,
                    Name = "None"
                },
                new Item
                {
                    Id = 2,
                    Name = "One"
                },
                new Item
                {
                    Id = 3,
                    Name = "Two"
                },
                new Item
                {
                    Id = 4,
                    Name = "OnePointFive"
                }
            };

            if (serialPortSettings.stopBits != null)
            {
                List<Item> stopBits = StopBits.Where(i => i.Name == serialPortSettings.stopBits).ToList();
                if (stopBits.Count > 0)
                {
                    _selectedStopBit = stopBits.First();
                }
                else
                {
                    _selectedStopBit = StopBits.ToList().Where(i => i.Id == 2).First();
                }
            }
            else
            {
                _selectedStopBit = StopBits.ToList().Where(i => i.Id == 2).First();
            }

            // An unmatched or null handshake falls back to Id 1 ("None").
            Handshakes = new ObservableCollection<Item>
            {
                new Item
                {
                    Id = 1,
                    Name = "None"
                },
                new Item
                {
                    Id = 2,
                    Name = "RequestToSend"
                },
                new Item
                {
                    Id = 3,
                    Name = "RequestToSendXOnXOff"
                },
                new Item
                {
                    Id = 4,
                    Name = "XOnXOff"
                }
            };

            if (serialPortSettings.handshake != null)
            {
                List<Item> handshake = Handshakes.Where(i => i.Name == serialPortSettings.handshake).ToList();
                if (handshake.Count > 0)
                {
                    _selectedHandshake = handshake.First();
                }
                else
                {
                    _selectedHandshake = Handshakes.ToList().Where(i => i.Id == 1).First();
                }
            }
            else
            {
                _selectedHandshake = Handshakes.ToList().Where(i => i.Id == 1).First();
            }
        }

        /// <summary>
        /// The relative path resolves against the process's current directory. Newtonsoft maps the
        /// JSON keys onto APSerialPortSettings, and these are the same keys CreateFileCommunication
        /// writes, so a saved file reloads into the same selections.
        /// </summary>
        public void LoadSettings()
        {
            using (StreamReader r = new StreamReader("Sources\\serialport.json"))
            {
                string json = r.ReadToEnd();
                serialPortSettings = JsonConvert.DeserializeObject<APSerialPortSettings>(json);
            }
        }
        /// <summary>
        /// The order is fixed: all selections present, then a passed test, then the file rewrite,
        /// then the awaited repository save, and only then the success alert. Numeric names are
        /// parsed (for example "115200" becomes iBaudRate 115200), while parity, stop bits and
        /// handshake are stored by Id (for example "Even" becomes iParity 3). A failure in any step
        /// stops the steps after it.
        /// </summary>
        private async void SaveSettings()
        {
            if (SelectedPortName == null || SelectedBaudRate == null || SelectedDataBit == null || SelectedParity == null || SelectedStopBit == null || SelectedHandshake == null)
            {
                ShowAlert(Language.getInfo("message_select_all_fields"));
                return;
            }
            if (!scaleTested)
            {
                ShowAlert(Language.getInfo("message_scale_not_tested"));
                return;
            }
            // Rewriting the file here keeps it in step with what is saved. Because any selection
            // change after a test clears scaleTested, the written values are always the ones that
            // were tested.
            CreateFileCommunication();
            // The storer's weighing screen reads the device configuration from the settings store.
            await SettingRepository.save(new DeviceConfiguration
            {
                idDeviceConfiguration = Common.Common.ID_ONE,
                idCommunicationType = Common.Common.ID_COMMUNICATION_TYPE_SERIAL,
                vName = SelectedPortName.Name,
                vPortName = SelectedPortName.Name,
                iBaudRate = int.Parse(SelectedBaudRate.Name),
                iParity = SelectedParity.Id,
                iDataBits = int.Parse(SelectedDataBit.Name),
                iStopBits = SelectedStopBit.Id,
                iHandshake = SelectedHandshake.Id,
                vIp = string.Empty,
                iPort = Common.Common.PORT_DEFAULT_SCALE,
                vEndControl = Common.Common.ENDCONTROL_DEFAULT_SCALE,
                iStatus = Common.Common.STATUS_SUCCESS,
                dtCreation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                dtLastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
            // Reached only after the repository save has completed.
            ShowAlert(Language.getInfo("message_save_successfully"));
        }

        /// <summary>
        /// Repeats the callers' null check so it never writes a partial configuration. Every value
        /// is serialized as a JSON string, for example
        /// {"portName":"COM3","baudRate":"9600","parity":"None",...}.
        /// </summary>
        private void CreateFileCommunication()
        {
            if (SelectedPortName == null || SelectedBaudRate == null || SelectedDataBit == null || SelectedParity == null || SelectedStopBit == null || SelectedHandshake == null)
            {
                ShowAlert(Language.getInfo("message_select_all_fields"));
                return;
            }
            string filePath = "Sources\\serialport.json";
            var dataCommunication = new
            {
                portName = SelectedPortName.Name,
                baudRate = SelectedBaudRate.Name,
                parity = SelectedParity.Name,
                dataBits = SelectedDataBit.Name,
                stopBits = SelectedStopBit.Name,
                handshake = SelectedHandshake.Name,
                endControlScale = Common.Common.ENDCONTROL_DEFAULT_SCALE
            };

            // Both branches end in a full overwrite. WriteAllText creates a missing file but not a
            // missing Sources directory, which makes either branch throw.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.WriteAllText(filePath, JsonConvert.SerializeObject(dataCommunication));
            }
            else
            {
                // File.Create's handle is closed before WriteAllText opens the same path.
                using (System.IO.File.Create(filePath))
                {
                }
                System.IO.File.WriteAllText(filePath, JsonConvert.SerializeObject(dataCommunication));
            }
        }

        /// <summary>
        /// The null-conditional call makes this a no-op when no test has run; clearing the field
        /// lets the next test start from a fresh controller.
        /// </summary>
        public void CommunicationDisconect()
        {
            this.serialController?.Disconnect();
            this.serialController = null;
        }

        /// <summary>
        /// The file is written before validation starts. The test result does not come back from
        /// this method; it arrives later through the controller events handled below.
        /// </summary>
        public void TestCommunication()
        {
            if (SelectedPortName == null || SelectedBaudRate == null || SelectedDataBit == null || SelectedParity == null || SelectedStopBit == null || SelectedHandshake == null)
            {
                ShowAlert(Language.getInfo("message_select_all_fields"));
                return;
            }
            CreateFileCommunication();
            TestNewFirmware();
        }

        /// <summary>
        /// Any earlier controller is disconnected before a new one is created. Handlers are
        /// attached before Validate so events raised during validation are received. Every
        /// exception, including a failed cast of the factory result, is swallowed. In that case
        /// scaleTested keeps its current value, which stays true if a previous test passed and no
        /// selection has changed since.
        /// </summary>
        private void TestNewFirmware()
        {
            try
            {
                serialController?.Disconnect();
                serialController = (APSerialPortController)APCommunicationFactory.GetCommunication(AP.Data.Transfer.Common.CommunicationType.Serial, FirmwareVersion.New);
                serialController.OnScaleStatus += ScaleStatus;
                serialController.OnCheckNetwork += CheckNetwork;
                serialController.OnSecurityPermission += SecurityPermission;
                serialController.OnSocketClosed += SocketClose;
                serialController.OnNewFirmware += NewFirmware;
                serialController.OnOldFirmware += OldFirmware;
                serialController.OnNotScale += NotScale;
                serialController.Validate();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// A response from older firmware still counts as a passed test, but it sets the app-wide
        /// APP_LIMETED flag. The confirmation uses MessageBox directly instead of the injected
        /// dialog.
        /// </summary>
        public void OldFirmware(APScale scale)
        {
            scaleTested = true;
            Common.Common.APP_LIMETED = true;
            MessageBox.Show(
                    Language.getInfo("message_scale_connected"),
                    Language.getInfo("title_settings"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
        }

        /// <summary>
        /// Same as OldFirmware except that it clears APP_LIMETED.
        /// </summary>
        public void NewFirmware(APScaleProfile scaleProfile)
        {
            scaleTested = true;
            Common.Common.APP_LIMETED = false;
            MessageBox.Show(
                    Language.getInfo("message_scale_connected"),
                    Language.getInfo("title_settings"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
        }

        /// <summary>
        /// Fails the test and sets APP_LIMETED, so SaveSettings refuses until a later test
        /// succeeds.
        /// </summary>
        public void NotScale(string message)
        {
            scaleTested = false;
            Common.Common.APP_LIMETED = true;
            ShowAlert(Language.getInfo("message_devide_is_not_scale"));
        }

        /// <summary>
        /// Only this handler logs the controller's message. The three handlers below write just a
        /// fixed event name to the trace output.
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
        /// All user alerts in this class go through the dialog service injected in the constructor.
        /// </summary>
        private void ShowAlert(string message)
        {
            _dialogAlert.showSimpleDialogAlert(message);
        }
    }
}
