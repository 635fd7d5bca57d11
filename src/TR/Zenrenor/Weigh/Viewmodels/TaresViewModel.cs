/*
 * Loads every tare once, in the constructor, by blocking on the repository task. The full list is
 * kept in _tares, and Tares shows at most its first 200. Setting FilterText rebuilds Tares. An
 * empty filter restores the first 200. Otherwise Tares holds every tare whose description, size or
 * tare text contains the filter, ignoring case, with no 200 cap. TaresFound then pairs the shown
 * count with the full count, for example 200 and 350 joined by the message_showing and message_of
 * texts.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using System.Collections.Generic;

namespace TR.Zenrenor.Weigh.Viewmodels;

/// <summary>
/// Lists the tares with a case-insensitive text search and a "showing X of Y" count.
/// </summary>
public class TaresViewModel : BaseViewModel
{
    #region properties
    /// <summary>
    /// The text is looked up once, when the view model is built, so a later language change needs
    /// this property set again.
    /// </summary>
    private string _txtTxtSeach = Language.getInfo("general_search");
    public string TxtSeach
    {
        get
        {
            return this._txtTxtSeach;
        }
        set
        {
            this._txtTxtSeach = value;
            this.OnPropertyChanged("TxtSeach");
        }
    }

    private string _txtTxtNew = Language.getInfo("general_new");
    public string TxtNew
    {
        get
        {
            return this._txtTxtNew;
        }
        set
        {
            this._txtTxtNew = value;
            this.OnPropertyChanged("TxtNew");
        }
    }

    /// <summary>
    /// Holds the task itself. After the constructor it is complete, so the later .Result reads do
    /// not wait.
    /// </summary>
    public Task<List<Tare>> allTares { get; set; }
    public ObservableCollection<Tare> _tares { get; set; }
    public string _taresFound { get; set; }

    /// <summary>
    /// The constructor writes this field directly, so no change notice is raised for the first
    /// list. A binding reads the value when it attaches.
    /// </summary>
    private ObservableCollection<Tare> _filteredTares;
    public ObservableCollection<Tare> Tares
    {
        get { return _filteredTares; }
        private set
        {
            _filteredTares = value;
            OnPropertyChanged("Tares");
        }
    }

    private string _filterText;
    public string FilterText
    {
        get { return _filterText; }
        set
        {
            _filterText = value;
            OnPropertyChanged("FilterText");
            // Each change rescans the whole list, so a binding that updates per keystroke filters
            // on every key.
            ApplyFilter();
        }
    }

    public string TaresFound
    {
        get
        {
            return _taresFound;
        }
        set
        {
            _taresFound = value;
            OnPropertyChanged("TaresFound");
        }
    }
    #endregion

    public TaresViewModel()
    {
        allTares = GetTares();
        // .Result blocks the constructing thread until the repository answers. A fault in GetTares
        // surfaces here wrapped in an AggregateException.
        _tares = new ObservableCollection<Tare>(allTares.Result.ToList());
        _filteredTares = new ObservableCollection<Tare>(_tares.Take(200));
        // With 350 tares this gives 200 of 350, and with 50 it gives 50 of 50.
        TaresFound = MessageTaresFound(_filteredTares.Count, allTares.Result.Count);
    }

    #region methods
    private static async Task<List<Tare>> GetTares()
    {
        var result = await TareRepository.tares();
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Tare>>>(result);

        // A null deserialization or a non-success code yields an empty list, so the view shows 0
        // of 0.
        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }

        return new List<Tare>();
    }

    private void ApplyFilter()
    {
        try
        {
            if (_tares == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_filterText))
            {
                // A null or empty filter brings back the same first-200 view as at startup.
                Tares = new ObservableCollection<Tare>(_tares.Take(200));
            }
            else
            {
                // A tare with a null description, size or tare value is left out of every search
                // result, although it can appear in the unfiltered view. For example, "cr" matches
                // the description "Crate", and "5" matches an fTare of "1.5".
                var filteredItems = _tares.Where(i => i.vDescription != null && i.vSize != null && i.fTare != null).ToList()
                    .Where(i => i.vDescription.Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                                i.vSize.Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                                i.fTare.Contains(_filterText, StringComparison.OrdinalIgnoreCase)
                                ).ToList();
                Tares = new ObservableCollection<Tare>(filteredItems);
            }
            // The total comes from allTares, not _tares, so replacing _tares does not change the
            // second number.
            TaresFound = MessageTaresFound(Tares.Count, allTares.Result.Count);
        }
        catch (Exception ex)
        {
            // Any exception leaves Tares and TaresFound as they were.
            string error = ex.Message;
        }
    }

    private string MessageTaresFound(int taresFound, int tares)
    {
        // Joins the parts with single spaces, so the layout and order come from the two language
        // entries.
        return Language.getInfo("message_showing") + " " + taresFound.ToString() + " " + Language.getInfo("message_of") + " " + tares.ToString();
    }
    #endregion
}
