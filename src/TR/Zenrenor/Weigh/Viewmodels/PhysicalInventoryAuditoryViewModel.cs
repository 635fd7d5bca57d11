/*
 * Loads the audit rows of the current physical inventory from PhysicalInventoryRepository and
 * shows them in a searchable list with a count for each status. From that list the user can accept
 * or decline one row, validate every shown row, or finish the audit and export the result to a
 * file. refresh is the central step: it fetches the rows, keeps the full list, recomputes the
 * counters and clears the search, and every write path ends by calling it. FilterText drives
 * ApplyFilter, which rebuilds the shown collection from the full list. Finishing the audit calls
 * updateAuditory, and on success export asks for a file path and downloads the exported file;
 * every message goes through IDialogAlert.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using TR.Zenrenor.Weigh.Services;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class PhysicalInventoryAuditoryViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only by ShowAlert and showInventoriesMenu. The constructor assigns it after its
        /// first refresh, which shows no alert.
        /// </summary>
        private IDialogAlert _dialogAlert;

        public ICommand EndPhysicalInventoryAuditoryCommand { get; }
        public ICommand AllValidatedCommand { get; }
        public ICommand RefreshDataCommand { get; }

        /// <summary>
        /// Label texts are read from Language once, when the object is built.
        /// </summary>
        public string _txtTxtRefresh = Language.getInfo("message_refresh_information");
        /// <summary>
        /// Placeholder text shown until refresh replaces it with MessageFound output.
        /// </summary>
        public string _itemsFound = "0 " + Language.getInfo("message_completed_codes") + " " + Language.getInfo("message_of") + " 0";
        public string _itemsCompleted = "0 " + Language.getInfo("message_completed_codes") + " " + Language.getInfo("message_of") + " 0";
        /// <summary>
        /// The collection the view shows. ApplyFilter replaces it as a whole rather than editing
        /// it, and it can be a subset of the full list.
        /// </summary>
        private ObservableCollection<PhysicalInventoryAuditoryAccounting> _filteredPhysicalInventoriesAuditoriesAccounting;
        private string _filterText;
        private string _txtTxtSend = Language.getInfo("message_send");
        private string _txtTxtEnd = Language.getInfo("message_finish_physical_inventory");
        private string _txtTxtSeach = Language.getInfo("general_search");
        private string _txtComment = Language.getInfo("general_comment");
        /// <summary>
        /// Full, unfiltered result of the last refresh. ApplyFilter always filters from this list,
        /// so clearing the search brings every row back.
        /// </summary>
        public ObservableCollection<PhysicalInventoryAuditoryAccounting> _physicalInventoriesAuditoriesAccounting { get; set; }
        /// <summary>
        /// Task of the last fetch. refresh waits for it to finish, so later reads of Result return
        /// the stored list at once.
        /// </summary>
        public Task<List<PhysicalInventoryAuditoryAccounting>> allPhysicalInventoriesAuditoriesAccounting { get; set; }

        public ObservableCollection<PhysicalInventoryAuditoryAccounting> PhysicalInventoriesAuditoriesAccounting
        {
            get => _filteredPhysicalInventoriesAuditoriesAccounting;
            // The setter is private: only refresh and ApplyFilter choose what is shown, and
            // raising the change event makes the bound list pick up the new collection.
            private set
            {
                _filteredPhysicalInventoriesAuditoriesAccounting = value;
                OnPropertyChanged("PhysicalInventoriesAuditoriesAccounting");
            }
        }

        public string FilterText
        {
            get => _filterText;
            // Every change re-runs the search at once against the full list, so typing filters as
            // each character is entered.
            set
            {
                _filterText = value;
                OnPropertyChanged("FilterText");
                ApplyFilter();
            }
        }

        public string TxtRefresh
        {
            get => _txtTxtRefresh;
            set
            {
                _txtTxtRefresh = value;
                OnPropertyChanged("TxtRefresh");
            }
        }

        public string ItemsFound
        {
            get => _itemsFound;
            set
            {
                _itemsFound = value;
                OnPropertyChanged("ItemsFound");
            }
        }

        public string _itemsTotals;

        public string ItemsTotals
        {
            get => _itemsTotals;
            set
            {
                _itemsTotals = value;
                OnPropertyChanged("ItemsTotals");
            }
        }

        public string _itemsActive;

        public string ItemsActive
        {
            get => _itemsActive;
            set
            {
                _itemsActive = value;
                OnPropertyChanged("ItemsActive");
            }
        }

        public string _itemsPending;

        public string ItemsPending
        {
            get => _itemsPending;
            set
            {
                _itemsPending = value;
                OnPropertyChanged("ItemsPending");
            }
        }

        public string _itemsValidated;

        public string ItemsValidated
        {
            get => _itemsValidated;
            set
            {
                _itemsValidated = value;
                OnPropertyChanged("ItemsValidated");
            }
        }


        public string ItemsCompleted
        {
            get => _itemsCompleted;
            set
            {
                _itemsCompleted = value;
                OnPropertyChanged("ItemsCompleted");
            }
        }

        public string TxtSend
        {
            get => _txtTxtSend;
            set
            {
                _txtTxtSend = value;
                OnPropertyChanged("TxtSend");
            }
        }

        public string TxtEnd
        {
            get => _txtTxtEnd;
            set
            {
                _txtTxtEnd = value;
                OnPropertyChanged("TxtEnd");
            }
        }

        public string TxtSeach
        {
            get => _txtTxtSeach;
            set
            {
                _txtTxtSeach = value;
                OnPropertyChanged("TxtSeach");
            }
        }

        public string TxtComment
        {
            get => _txtComment;
            set
            {
                _txtComment = value;
                OnPropertyChanged("TxtComment");
            }
        }

        /// <summary>
        /// Loads data before the commands exist, so the view gets filled counters and a list as
        /// soon as it binds.
        /// </summary>
        public PhysicalInventoryAuditoryViewModel(IDialogAlert dialogAlert)
        {
            refresh();
            EndPhysicalInventoryAuditoryCommand = new RelayCommand(EndPhysicalInventoryAuditory);
            AllValidatedCommand = new RelayCommand(AllValidated);
            RefreshDataCommand = new RelayCommand(RefreshData);
            _dialogAlert = dialogAlert;
        }

        /// <summary>
        /// Fetches all rows, then rebuilds the list and every counter. The caller's thread waits
        /// until the fetch has finished.
        /// </summary>
        public void refresh()
        {
            allPhysicalInventoriesAuditoriesAccounting = GetPhysicalInventoryAuditoryAccounting();
            // Result blocks until GetPhysicalInventoryAuditoryAccounting returns; a failed request
            // gives an empty list and so zero counts.
            _physicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(allPhysicalInventoriesAuditoriesAccounting.Result.ToList());

            // The first shown list leaves out rows with no product name or no status.
            List<PhysicalInventoryAuditoryAccounting> filterProducts = _physicalInventoriesAuditoriesAccounting.Where(i => i.vProductName != null && i.iStatus != null).ToList();
            _filteredPhysicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(filterProducts);

            // Status counts are taken over the full list, not the shown one, so a search does not
            // change them.
            List<PhysicalInventoryAuditoryAccounting> itemsActive = _physicalInventoriesAuditoriesAccounting.Where(i => i.iStatus == Common.Common.VSTATUS_ACTIVE).ToList();
            List<PhysicalInventoryAuditoryAccounting> itemsPending = _physicalInventoriesAuditoriesAccounting.Where(i => i.iStatus == Common.Common.VSTATUS_PENDING).ToList();
            List<PhysicalInventoryAuditoryAccounting> itemsValidated = _physicalInventoriesAuditoriesAccounting.Where(i => i.iStatus == Common.Common.VSTATUS_VALIDATED).ToList();

            // Example: 4 rows shown out of 10 fetched gives the "showing 4 of 10" text built by
            // MessageFound.
            ItemsFound = MessageFound(PhysicalInventoriesAuditoriesAccounting.Count, allPhysicalInventoriesAuditoriesAccounting.Result.Count);
            ItemsTotals = Language.getInfo("general_total") + ": " + allPhysicalInventoriesAuditoriesAccounting.Result.Count.ToString();
            ItemsActive = Language.getInfo("message_to_be_count") + ": " + itemsActive.Count.ToString();
            ItemsPending = Language.getInfo("message_to_be_validate") + ": " + itemsPending.Count.ToString();
            ItemsValidated = Language.getInfo("message_validated") + ": " + itemsValidated.Count.ToString();
            // Clearing the search runs ApplyFilter. With empty text it shows the full list again
            // and recomputes ItemsFound.
            FilterText = string.Empty;
        }

        /// <summary>
        /// Only a reply whose code equals CODE_SUCCESS yields its data list. A reply that
        /// deserializes to null or carries another code yields an empty list.
        /// </summary>
        private static async Task<List<PhysicalInventoryAuditoryAccounting>> GetPhysicalInventoryAuditoryAccounting()
        {
            string response = await PhysicalInventoryRepository.physicalInventoriesAuditories();

            var data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>>>(response);
            if (data?.code == Common.Common.CODE_SUCCESS)
            {
                return data.data;
            }
            return new List<PhysicalInventoryAuditoryAccounting>();
        }

        private void ApplyFilter()
        {
            // Exceptions are caught here and not rethrown, so setting FilterText never throws out
            // of the search.
            try
            {
                // Returns without changes when no full list has been loaded yet.
                if (_physicalInventoriesAuditoriesAccounting == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(_filterText))
                {
                    // A copy of the full list is shown, so later filtering never edits the source
                    // list.
                    PhysicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(_physicalInventoriesAuditoriesAccounting);
                }
                else
                {
                    // Rows with a null code or name are dropped, then a row matches if its code,
                    // name or status contains the text. string.Contains is ordinal and case
                    // sensitive, so "AB" matches code "XAB1" but not "xab1". A null status counts
                    // as no match.
                    List<PhysicalInventoryAuditoryAccounting> filterProducts = _physicalInventoriesAuditoriesAccounting.ToList().Where(i => i.vCode != null && i.vProductName != null).ToList().Where(i => i.vCode.Contains(_filterText) || i.vProductName.Contains(_filterText) || i.iStatus?.Contains(_filterText) == true).ToList();
                    PhysicalInventoriesAuditoriesAccounting = new ObservableCollection<PhysicalInventoryAuditoryAccounting>(filterProducts);
                }

                // Recomputed for each search so the shown count follows the filter while the total
                // stays the fetched count.
                ItemsFound = MessageFound(PhysicalInventoriesAuditoriesAccounting.Count, allPhysicalInventoriesAuditoriesAccounting.Result.Count);
            }
            catch (Exception e)
            {
                var error = e.Message;
            }
        }

        private void RefreshData()
        {
            refresh();
        }

        /// <summary>
        /// Marks every row shown when the command starts as validated, one request at a time. Only
        /// the rows left by the current search are sent, not the whole list.
        /// </summary>
        private async void AllValidated()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                // ToList takes a copy, so the rows sent are fixed before the first await.
                foreach (PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting in PhysicalInventoriesAuditoriesAccounting.ToList())
                {
                    // Each request copies the row's ids, pieces and comment and sets the status to
                    // STATUS_VALIDATED. Replies are not checked.
                    await PhysicalInventoryRepository.updateItem(new PhysicalInventoryAuditoryAccounting()
                    {
                        idInventoryAuditory = physicalInventoryAuditoryAccounting.idInventoryAuditory,
                        idInventoryAuditoryItem = physicalInventoryAuditoryAccounting.idInventoryAuditoryItem,
                        idInventoryItem = physicalInventoryAuditoryAccounting.idInventoryItem,
                        iPieces = physicalInventoryAuditoryAccounting.iPieces,
                        vComment = physicalInventoryAuditoryAccounting.vComment,
                        iStatus = Common.Common.STATUS_VALIDATED.ToString()
                    });
                }
                // Reached only when every request completed without an exception.
                refresh();
            }
            catch (Exception ex)
            {
                // If one request throws, the loop stops there. Rows already sent stay updated, the
                // rest are not sent, and no refresh follows.
                ShowAlert(Language.getInfo("message_error_send_information"));
            }
            // Runs after the try and the catch, so the normal cursor returns on both paths.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
        }

        /// <summary>
        /// Asks the server to close the audit. Success leads to export, a reply of pending codes or
        /// any other code shows an alert, and an exception shows its message.
        /// </summary>
        private async void EndPhysicalInventoryAuditory()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting = new PhysicalInventoryAuditoryAccounting();
                // Only idInventoryAuditory is set on the request object; the id comes from
                // Common.getPhysicalInventory.
                int physicalInventory = Common.Common.getPhysicalInventory();
                physicalInventoryAuditoryAccounting.idInventoryAuditory = physicalInventory.ToString();
                string response = await PhysicalInventoryRepository.updateAuditory(physicalInventoryAuditoryAccounting);
                var data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>>>(response);
                if (data?.code == Common.Common.CODE_SUCCESS)
                {
                    // export is not awaited. It runs synchronously up to its first await, which
                    // includes the modal save dialog, and then control returns here.
                    export();
                }
                else if (data?.code == Common.Common.CODE_AUDITORY_PENDING_CODES)
                {
                    // The line break is passed as the format argument, so the localized text can
                    // split into lines where its placeholder sits.
                    ShowAlert(string.Format(Language.getInfo("message_auditory_in_progress"), "\n"));
                }
                else
                {
                    ShowAlert(Language.getInfo("message_inventory_completed_error"));
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
            }
            catch (Exception e)
            {
                ShowAlert(e.Message);
            }
        }

        /// <summary>
        /// Asks for a target file, requests the export, and downloads the file the server points to
        /// into that path. Cancelling the dialog only shows the inventories menu.
        /// </summary>
        private async void export()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.InitialDirectory = "C:\\";
                saveFileDialog.Title = Language.getInfo("message_select_folder_download");
                // The filter only limits what the dialog lists. The downloaded content is whatever
                // the server returns, whatever extension is picked.
                saveFileDialog.Filter = "CSV files (*.csv)|*.csv|Excel Files|*.xls;*.xlsx";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // The export request runs only after a path was chosen.
                    string response = await PhysicalInventoryRepository.export();
                    // Read first as a plain Response just to check the code before the full typed
                    // parse.
                    var data = JsonConvert.DeserializeObject<Response>(response);
                    var path = System.IO.Path.GetFullPath(saveFileDialog.FileName);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
                    // The menu is shown before the alert, because showing a screen hides the
                    // alert's panel.
                    showInventoriesMenu();
                    if (data?.code == Common.Common.CODE_SUCCESS)
                    {
                        // The same reply is parsed again as TransactionsExportResponse, whose data
                        // value is passed to DownloadFile as the download address.
                        Models.TransactionsExportResponse exportResponse = JsonConvert.DeserializeObject<Models.TransactionsExportResponse>(response);

                        using (var client = new WebClient())
                        {
                            // DownloadFile blocks until the whole file is written to the chosen
                            // path.
                            client.DownloadFile(exportResponse.data, path);
                        }
                        ShowAlert(Language.getInfo("message_inventory_was_exported"));
                    }
                    else
                    {
                        ShowAlert(Language.getInfo("message_inventory_exported_error"));
                    }
                }
                else
                {
                    // Cancelling still returns to the inventories menu, and no export request is
                    // sent.
                    showInventoriesMenu();
                }
            }
            catch (Exception e)
            {
                ShowAlert(e.Message);
            }
        }

        /// <summary>
        /// Sends one row back with status STATUS_ACTIVE, keeping its ids, pieces and comment. A
        /// null row, meaning nothing is selected, only shows an alert.
        /// </summary>
        public async void Declined(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {
            if (physicalInventoryAuditoryAccounting == null)
            {
                ShowAlert(Language.getInfo("message_select_a_code"));
                return;
            }

            string response = await PhysicalInventoryRepository.updateItem(new PhysicalInventoryAuditoryAccounting()
            {
                idInventoryAuditory = physicalInventoryAuditoryAccounting.idInventoryAuditory,
                idInventoryAuditoryItem = physicalInventoryAuditoryAccounting.idInventoryAuditoryItem,
                idInventoryItem = physicalInventoryAuditoryAccounting.idInventoryItem,
                iPieces = physicalInventoryAuditoryAccounting.iPieces,
                vComment = physicalInventoryAuditoryAccounting.vComment,
                iStatus = Common.Common.STATUS_ACTIVE.ToString()
            });

            // The confirmation below shows whether the reply's code is a success.
            var data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>>>(response);

            ShowAlert(Language.getInfo(data?.code == Common.Common.CODE_SUCCESS ? "message_information_sent" : "message_error_send_information"));
            // Runs whether or not the reply was a success, so the list always shows the server's
            // current state.
            refresh();
        }

        /// <summary>
        /// Same flow as Declined, but the row is sent with status STATUS_VALIDATED.
        /// </summary>
        public async void Accepted(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {
            if (physicalInventoryAuditoryAccounting == null)
            {
                ShowAlert(Language.getInfo("message_select_a_code"));
                return;
            }

            string response = await PhysicalInventoryRepository.updateItem(new PhysicalInventoryAuditoryAccounting()
            {
                idInventoryAuditory = physicalInventoryAuditoryAccounting.idInventoryAuditory,
                idInventoryAuditoryItem = physicalInventoryAuditoryAccounting.idInventoryAuditoryItem,
                idInventoryItem = physicalInventoryAuditoryAccounting.idInventoryItem,
                iPieces = physicalInventoryAuditoryAccounting.iPieces,
                vComment = physicalInventoryAuditoryAccounting.vComment,
                iStatus = Common.Common.STATUS_VALIDATED.ToString()
            });

            // As in Declined, the confirmation depends on the reply code.
            var data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditoryAccounting>>>(response);

            ShowAlert(Language.getInfo(data?.code == Common.Common.CODE_SUCCESS ? "message_information_sent" : "message_error_send_information"));
            // Reloads after every reply, as Declined does, so the status counters include this
            // change.
            refresh();
        }

        /// <summary>
        /// Example: itemsFound 4 and items 10 give the localized "showing" word, then "4", the
        /// localized "of" word, then "10", joined by spaces.
        /// </summary>
        private string MessageFound(int itemsFound, int items)
        {
            return Language.getInfo("message_showing") + " " + itemsFound.ToString() + " " + Language.getInfo("message_of") + " " + items.ToString();
        }

        /// <summary>
        /// Every alert in this view model goes through this one method.
        /// </summary>
        private void ShowAlert(string message)
        {
            _dialogAlert.showSimpleDialogAlert(message);
        }

        /// <summary>
        /// Returns the user to the inventories screen; export calls it before its alerts so they
        /// stay visible.
        /// </summary>
        private void showInventoriesMenu()
        {
            _dialogAlert.showInventories();
        }
    }
}
