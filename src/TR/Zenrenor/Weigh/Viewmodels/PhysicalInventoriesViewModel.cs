/*
 * Loads the physical inventory records for a list screen and keeps a searchable view of them. The
 * constructor blocks on GetPhysicalInventories and copies the result into _physicalInventories. It
 * then shows at most 200 of the records that have a vName. Setting FilterText runs ApplyFilter,
 * which rebuilds PhysicalInventories from _physicalInventories and refreshes ItemsFound.
 * allPhysicalInventories holds the finished load task, so both the constructor and ApplyFilter
 * read the total count from its Result.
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

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class PhysicalInventoriesViewModel : BaseViewModel
    {
        private string _filterText;
        /// <summary>
        /// Backing store for ItemsFound; set it through the property so the bound label is
        /// notified.
        /// </summary>
        public string _itemsFound { get; set; }
        /// <summary>
        /// Load task that is already finished once the constructor returns; its Result count is the
        /// total shown in ItemsFound.
        /// </summary>
        public Task<List<PhysicalInventoryAuditory>> allPhysicalInventories { get; set; }
        /// <summary>
        /// Unfiltered copy of every loaded record; ApplyFilter always starts from here, so a narrow
        /// search never loses records for a later one.
        /// </summary>
        public ObservableCollection<PhysicalInventoryAuditory> _physicalInventories { get; set; }
        private ObservableCollection<PhysicalInventoryAuditory> _filteredPhysicalInventories;
        /// <summary>
        /// The list bound for display; the private setter raises PropertyChanged, so each filter
        /// result replaces the whole collection in the view.
        /// </summary>
        public ObservableCollection<PhysicalInventoryAuditory> PhysicalInventories
        {
            get => _filteredPhysicalInventories;
            private set
            {
                _filteredPhysicalInventories = value;
                OnPropertyChanged(nameof(PhysicalInventories));
            }
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                _filterText = value;
                OnPropertyChanged(nameof(FilterText));
                // Filtering runs on every assignment, so each change of the search text rebuilds
                // the shown list at once.
                ApplyFilter();
            }
        }
        public string ItemsFound
        {
            get => _itemsFound;
            set
            {
                _itemsFound = value;
                OnPropertyChanged(nameof(ItemsFound));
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

        private string _txtTxtAddInventory = Language.getInfo("message_start_new_physical_inventory");
        public string TxtAddInventory
        {
            get => _txtTxtAddInventory;
            set
            {
                _txtTxtAddInventory = value;
                OnPropertyChanged(nameof(TxtAddInventory));
            }
        }
 
        public PhysicalInventoriesViewModel()
        {
            // The constructor reads Result below, so construction waits for the request; a failed
            // request or parse yields an empty list rather than an exception.
            allPhysicalInventories = GetPhysicalInventories();
            _physicalInventories = new ObservableCollection<PhysicalInventoryAuditory>(allPhysicalInventories.Result.ToList());

            // Filter out items with null vName
            var filteredItems = _physicalInventories.Where(i => i.vName != null).ToList();

            // Initialize the ObservableCollection with limited items
            _filteredPhysicalInventories = new ObservableCollection<PhysicalInventoryAuditory>(filteredItems.Take(200));
            // Example: 350 loaded records, 10 of them without vName, give 200 shown of 350 total.
            ItemsFound = MessageFound(_filteredPhysicalInventories.Count, allPhysicalInventories.Result.Count);
        }
        private static async Task<List<PhysicalInventoryAuditory>> GetPhysicalInventories()
        {
            try
            {
                string response = await PhysicalInventoryRepository.physicalInventories();
                ResponseDataGeneric<List<PhysicalInventoryAuditory>> data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<PhysicalInventoryAuditory>>>(response);

                // The null-conditional sends a null deserialization result to the empty-list
                // branch as well, just like a non-success code.
                if(data?.code == Common.Common.CODE_SUCCESS)
                {
                
                    return data.data;
                }
                else
                {
                    return new List<PhysicalInventoryAuditory>();
                }
            }
            catch (Exception exc)
            {
                string exception = exc.Message;
                return new List<PhysicalInventoryAuditory>();
            }
        }

        private void ApplyFilter()
        {

            try
            {
                if (_physicalInventories == null)
                {
                    return;
                }

                // An empty or null filter restores the first 200 records in load order; this
                // branch keeps records without vName, which the constructor leaves out.
                if (string.IsNullOrEmpty(_filterText))
                {
                    PhysicalInventories = new ObservableCollection<PhysicalInventoryAuditory>(_physicalInventories.Take(200));
                }
                else
                {
                    // The first Where keeps a record when either vName or dtStart is set; a field
                    // that is still null in the second Where simply does not match.
                    var filteredItems = _physicalInventories
                    .Where(i => i.vName != null || i.dtStart != null) // Filtrar nulos
                    .ToList()
                    .Where(i => 
                    i.vName?.Contains(_filterText, StringComparison.OrdinalIgnoreCase) == true
                    || i.dtStart?.Contains(_filterText, StringComparison.OrdinalIgnoreCase) == true
                    || i.idInventoryAuditory?.Contains(_filterText, StringComparison.OrdinalIgnoreCase) == true
                    || i.dtEnd?.Contains(_filterText, StringComparison.OrdinalIgnoreCase) == true)
                    .ToList(); // Aplicar filtro

                    // Matching is case-insensitive and has no 200 cap, so a search can show more
                    // records than the unfiltered view; e.g. text "inv" matches vName "INV-7".
                    PhysicalInventories = new ObservableCollection<PhysicalInventoryAuditory>(filteredItems);

                }

                // The total stays the full loaded count, including records hidden by the filter.
                ItemsFound = MessageFound(PhysicalInventories.Count, allPhysicalInventories.Result.Count);

            }
            catch (Exception exc)
            {
                // Exceptions are swallowed, leaving the shown list and label as they were last
                // set.
                string exception = exc.Message;
            }

        }
     
        /// <summary>
        /// Builds the localized "showing N of M" label; e.g. 3 and 12 give the message_showing
        /// text, 3, the message_of text and 12, joined by spaces.
        /// </summary>
        private string MessageFound(int itemsFound, int items)
        {
            return Language.getInfo("message_showing") + " " + itemsFound.ToString() + " " + Language.getInfo("message_of") + " " + items.ToString();
        }

    }
}
