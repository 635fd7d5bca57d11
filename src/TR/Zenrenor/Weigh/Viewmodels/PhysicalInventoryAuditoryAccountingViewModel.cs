/*
 * Drives the counting screen for the items of the active physical inventory audit. refresh finds
 * the active audit id and stores it in the shared Common.Common.ID_PHYSICAL_INVENTORY. It then
 * loads the audit items, computes the count labels, and clears FilterText so that ApplyFilter
 * publishes the shown list, from which validated items are kept out. OnWeighingResult puts a
 * weighed piece count into a copy of SelectedItem, in place in the shown list. Send posts one
 * item's count and comment with a pending status and then runs refresh again; alerts go through
 * the IDialogAlert passed to the constructor.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Common;
using System.Collections.ObjectModel;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using Newtonsoft.Json;
using System.Linq;
using TR.Zenrenor.Weigh.Services;
using System.Collections.Generic;
using System.Windows.Input;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class PhysicalInventoryAuditoryAccountingViewModel : BaseViewModel, IWeighingResult
    {
        /// <summary>
        /// Assigned last in the constructor; ShowAlert and OnWeighingResult call through it.
        /// </summary>
        private IDialogAlert _dialogAlert;
        private PhysicalInventoryAuditoryAccounting _selectedItem;
        public ICommand SendCommand { get; }
        public ICommand RefreshDataCommand { get; }
        public PhysicalInventoryAuditoryAccounting SelectedItem 
        { 
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }
        /// <summary>
        /// Every loaded item, validated ones included; the status counts and both filter branches
        /// read from here.
        /// </summary>
        public ObservableCollection<PhysicalInventoryAuditoryAccounting> _physicalInventoriesAuditoriesAccounting { get; set; }
        /// <summary>
        /// Finished load task; its Result count is the total shown in ItemsFound and ItemsTotals.
        /// </summary>
        public Task<List<PhysicalInventoryAuditoryAccounting>> allPhysicalInventoriesAuditoriesAccounting { get; set; }
        private ObservableCollection<PhysicalInventoryAuditoryAccounting> _filteredPhysicalInventoriesAuditoriesAccounting;
        /// <summary>
        /// Shown list; the private setter notifies the view, while refresh and OnWeighingResult
        /// write the backing field directly.
        /// </summary>
        public ObservableCollection<PhysicalInventoryAuditoryAccounting> PhysicalInventoriesAuditoriesAccounting
        {
            get => _filteredPhysicalInventoriesAuditoriesAccounting;
            private set
            {
                _filteredPhysicalInventoriesAuditoriesAccounting = value;
                OnPropertyChanged(nameof(PhysicalInventoriesAuditoriesAccounting));
            }
        }

        private string _filterText;
        public string FilterText
        {
            get => _filterText;
            set
            {
                _filterText = value;
                OnPropertyChanged(nameof(FilterText));
                // Each assignment refilters, and refresh relies on this to publish its freshly
                // loaded list.
                ApplyFilter();
            }
        }
        public string _txtTxtRefresh = Language.getInfo("message_refresh_information");
        public string TxtRefresh
        {
            get => _txtTxtRefresh;
            set
            {
                _txtTxtRefresh = value;
                OnPropertyChanged(nameof(TxtRefresh));
            }
        }
        public string _itemsTotals;
        public string ItemsTotals
        {
            get => _itemsTotals;
            set
            {
                _itemsTotals = value;
                OnPropertyChanged(nameof(ItemsTotals));
            }
        }
        /// <summary>
        /// Placeholder label shown until refresh or ApplyFilter replaces it with the "showing N of
        /// M" text.
        /// </summary>
        public string _itemsFound = "0 " + Language.getInfo("message_completed_codes") + " " + Language.getInfo("message_of") + " 0";
        public string ItemsFound
        {
            get => _itemsFound;
            set
            {
                _itemsFound = value;
                OnPropertyChanged(nameof(ItemsFound));
            }
        }
        public string _itemsActive;
        public string ItemsActive
        {
            get => _itemsActive;
            set
            {
                _itemsActive = value;
                OnPropertyChanged(nameof(ItemsActive));
            }
        }

        public string _itemsPending;
        public string ItemsPending
        {
            get => _itemsPending;
            set
            {
                _itemsPending = value;
                OnPropertyChanged(nameof(ItemsPending));
            }
        }

        public string _itemsValidated;
        public string ItemsValidated
        {
            get => _itemsValidated;
            set
            {
                _itemsValidated = value;
                OnPropertyChanged(nameof(ItemsValidated));
            }
        }

        public string _itemsCompleted = "0 " + Language.getInfo("message_completed_codes") + " " + Language.getInfo("message_of") + " 0";
        public string ItemsCompleted
        {
            get => _itemsCompleted;
            set
            {
                _itemsCompleted = value;
                OnPropertyChanged(nameof(ItemsCompleted));
            }
        }
        private string _txtTxtSend = Language.getInfo("message_send");
        public string TxtSend
        {
            get => _txtTxtSend;
            set
            {
                _txtTxtSend = value;
                OnPropertyChanged(nameof(TxtSend));
            }
        }
        private string _txtTxtEnd = Language.getInfo("message_finish_physical_inventory");
        public string TxtEnd
        {
            get => _txtTxtEnd;
            set
            {
                _txtTxtEnd = value;
                OnPropertyChanged(nameof(TxtEnd));
            }
        }
        private string _txtTxtSeach = Language.getInfo("general_search");
        public string TxtSeach
        {
            get => _txtTxtSeach;
            set
            {
                _txtTxtSeach = value;
                OnPropertyChanged(nameof(TxtSeach));
            }
        }

        private string _txtComment = Language.getInfo("general_comment");
        public string TxtComment
        {
            get => _txtComment;
            set
            {
                _txtComment = value;
                OnPropertyChanged(nameof(TxtComment));
            }
        }
        public PhysicalInventoryAuditoryAccountingViewModel(IDialogAlert dialogAlert)
        {
            // refresh is async void and returns at its first await unless that task has already
            // finished, so the commands below may be set before the data arrives.
            refresh();
            RefreshDataCommand = new RelayCommand(RefreshData);
            // The predicate disables the command when no item is given as the parameter.
            SendCommand = new RelayCommand<PhysicalInventoryAuditoryAccounting>(Send, item => item != null);
            _dialogAlert = dialogAlert;
        }
        private void RefreshData()
        {
            refresh();
        }
        /// <summary>
        /// Order matters: the active audit id is stored before the items are fetched, and
        /// FilterText is reset last so the shown list and ItemsFound reflect the new data.
        /// </summary>
        public async void refresh()
        {

            // Shared static state outside this view model; 0 means no active audit was found or
            // the lookup failed.
            Common.Common.ID_PHYSICAL_INVENTORY = await GetInventoryAuditory();
            allPhysicalInventoriesAuditoriesAccounting = GetPhysicalInventoryAuditoryAccounting();
            // .Result blocks on the item request; a failed request or parse gives an empty list.
            _physicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(allPhysicalInventoriesAuditoriesAccounting.Result.ToList());
            // Provisional list set without notification; the FilterText reset at the end replaces
            // it through ApplyFilter, which also requires a vCode.
            var filteredItems = _physicalInventoriesAuditoriesAccounting.Where(i => i.vProductName != null && i.iStatus != Common.Common.VSTATUS_VALIDATED).ToList();
            _filteredPhysicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(filteredItems);
            
            // Status counts come from the unfiltered list, so they do not depend on the search
            // text.
            var count_active = _physicalInventoriesAuditoriesAccounting.Where(i => i.iStatus == Common.Common.VSTATUS_ACTIVE).ToList();
            var count_pending = _physicalInventoriesAuditoriesAccounting.Where(i => i.iStatus == Common.Common.VSTATUS_PENDING).ToList();

            
   

            // Example: 40 items, 5 validated and 2 others without a product name, give 33 shown of
            // 40; ApplyFilter then recomputes this label.
            ItemsFound = MessageFound(PhysicalInventoriesAuditoriesAccounting.Count, allPhysicalInventoriesAuditoriesAccounting.Result.Count);
            ItemsTotals = Language.getInfo("general_total") + ": " + allPhysicalInventoriesAuditoriesAccounting.Result.Count;
            ItemsActive = Language.getInfo("message_to_be_count") + ": " + count_active.Count;
            
            ItemsPending = Language.getInfo("message_to_be_validate") + ": " + count_pending.Count;

            // Setting the property rather than the field runs ApplyFilter, which assigns the shown
            // list through its notifying setter.
            FilterText = string.Empty;
        }
        /// <summary>
        /// Like the other loaders, a failed request or parse returns an empty list.
        /// </summary>
        private static async Task<List<PhysicalInventoryAuditoryAccounting>> GetPhysicalInventoryAuditoryAccounting()
        {
            try
            {

                string response = await PhysicalInventoryRepository.physicalInventoriesAuditories();
                ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>> data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>>>(response);

                if (data?.code == Common.Common.CODE_SUCCESS)
                {

                    return data.data;

                }
                else
                {
                    return new List<PhysicalInventoryAuditoryAccounting>();
                }

            }
            catch (Exception exc)
            {
                string exception = exc.Message;
                return new List<PhysicalInventoryAuditoryAccounting>();
            }
        }
        /// <summary>
        /// Scans all audits and returns the id of the last one with active status; e.g. active ids
        /// "5" then "9" give 9. No active audit, a non-success code, or an id that int.Parse
        /// rejects gives 0.
        /// </summary>
        private static async Task<int> GetInventoryAuditory()
        {
            try
            {

                int idInventoryAuditory = 0;
                string response = await PhysicalInventoryRepository.physicalInventories();
                ResponseDataGeneric<List<PhysicalInventoryAuditory>> data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditory>>>(response);

                if (data?.code == Common.Common.CODE_SUCCESS)
                {
                    foreach (var item in data.data)
                    {
                        if (item.iStatus == Common.Common.VSTATUS_ACTIVE)
                        {
                            // There is no break, so a later active audit overwrites an earlier
                            // one.
                            idInventoryAuditory = int.Parse(item.idInventoryAuditory);
                        }
                    }
                    
                }
                
                return idInventoryAuditory;

            }
            catch (Exception exc)
            {
                string exception = exc.Message;
                return 0;
            }
        }
        private void ApplyFilter()
        {

            try
            {
                if (_physicalInventoriesAuditoriesAccounting == null)
                {
                    return;
                }

                // Without search text, only items with both a code and a product name that are not
                // yet validated are shown.
                if (string.IsNullOrEmpty(_filterText))
                {
                    var filteredItems = _physicalInventoriesAuditoriesAccounting.Where(i => i.vCode != null && i.vProductName != null && i.iStatus != Common.Common.VSTATUS_VALIDATED).ToList();
                    PhysicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(filteredItems);
                }
                else
                {
                    // string.Contains without a comparison argument is ordinal and case-sensitive,
                    // unlike the inventories list search; e.g. "ab" does not match "AB12".
                    var filteredItems = _physicalInventoriesAuditoriesAccounting
                        .Where(i => i.vCode != null && i.vProductName != null && i.iStatus != Common.Common.VSTATUS_VALIDATED).ToList()
                        .Where(i => i.vCode.Contains(_filterText) || i.vProductName.Contains(_filterText) || i.iStatus.Contains(_filterText))
                        .ToList();
                    PhysicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(filteredItems);
                }

                // The total is the full item count, validated items included.
                ItemsFound = MessageFound(PhysicalInventoriesAuditoriesAccounting.Count, allPhysicalInventoriesAuditoriesAccounting.Result.Count);

            }
            catch (Exception exp)
            {
                // Exceptions are swallowed, leaving the previous list and label in place.
                string exception = exp.Message;
            }

        }
        /// <summary>
        /// Invoked through SendCommand; only the ids, the piece count and the comment are copied
        /// into the update, and the status is set to pending.
        /// </summary>
        public async void Send(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {

            // An empty piece count stops here with an alert and no request; a null count does not
            // equal "" and goes on.
            if(physicalInventoryAuditoryAccounting.iPieces == "")
            {
                ShowAlert(Language.getInfo("message_enter_number_of_pieces"));
                return;
            }

            PhysicalInventoryAuditoryAccounting itemUpdate = new PhysicalInventoryAuditoryAccounting();
            itemUpdate.idInventoryAuditory = physicalInventoryAuditoryAccounting.idInventoryAuditory;
            itemUpdate.idInventoryAuditoryItem = physicalInventoryAuditoryAccounting.idInventoryAuditoryItem;
            itemUpdate.idInventoryItem = physicalInventoryAuditoryAccounting.idInventoryItem;
            itemUpdate.iPieces = physicalInventoryAuditoryAccounting.iPieces;
            itemUpdate.vComment = physicalInventoryAuditoryAccounting.vComment;

            // The pending code is sent as text because iStatus holds a string.
            itemUpdate.iStatus = Common.Common.STATUS_PENDING.ToString();


            try
            {
                string response = await PhysicalInventoryRepository.updateItem(itemUpdate);

                var data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>>>(response);

                if (data?.code == Common.Common.CODE_SUCCESS)
                {
                    ShowAlert(Language.getInfo("message_information_sent"));
                }
                else
                {
                    ShowAlert(Language.getInfo("message_error_send_information"));
                }
            }
            catch (Exception ex)
            {
                ShowAlert(Language.getInfo("message_error_send_information"));
            }

            // Reloads whatever the outcome, so the list and counts reflect the server after both
            // success and failure.
            refresh();

        }
        /// <summary>
        /// Same format as the inventories list: the localized "showing" text, the count, the "of"
        /// text and the total.
        /// </summary>
        private string MessageFound(int itemsFound, int items)
        {
            return Language.getInfo("message_showing") + " " + itemsFound.ToString() + " " + Language.getInfo("message_of") + " " + items.ToString();
        }
        private void ShowAlert(string message)
        {
            _dialogAlert.showSimpleDialogAlert(message);
        }
        /// <summary>
        /// Takes a weighing for the selected row; it is ignored when nothing is selected or the
        /// selection is not in the shown list.
        /// </summary>
        public void OnWeighingResult(Weighing weighing) 
        {
         
            if (SelectedItem == null)
            {
                return;
            }

            var index = PhysicalInventoriesAuditoriesAccounting.IndexOf(SelectedItem);
            if (index < 0)
            {
                return;
            }
            // The copy keeps the ids, code, name, available quantity and status of the selection
            // and takes its piece count from the weighing.
            PhysicalInventoryAuditoryAccounting item = new PhysicalInventoryAuditoryAccounting
            {
                iPieces = weighing.pieces,
                idInventoryAuditoryItem = SelectedItem.idInventoryAuditoryItem,
                idInventoryAuditory = SelectedItem.idInventoryAuditory,
                idInventoryItem = SelectedItem.idInventoryItem,
                vCode = SelectedItem.vCode,
                vProductName = SelectedItem.vProductName,
                iQuantityAvailable = SelectedItem.iQuantityAvailable,
                iStatus = SelectedItem.iStatus
        };

            SelectedItem = item;
            // Setting an element of an ObservableCollection raises a replace notification for that
            // row, so the new count shows without rebuilding the list.
            _filteredPhysicalInventoriesAuditoriesAccounting[index] = SelectedItem;

            _dialogAlert.showInventories();
        }

    }
}
