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
    public Task<List<Tare>> allTares { get; set; }
    public ObservableCollection<Tare> _tares { get; set; }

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
            ApplyFilter();
        }
    }

    private string _taresFound;
    public string TaresFound
    {
        get { return _taresFound; }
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
        _tares = new ObservableCollection<Tare>(allTares.Result.ToList());
        _filteredTares = new ObservableCollection<Tare>(_tares.Take(200));
        TaresFound = MessageTaresFound(_filteredTares.Count, _tares.Count);
    }

    #region methods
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

    private void ApplyFilter()
    {
        if (string.IsNullOrEmpty(_filterText))
        {
            Tares = new ObservableCollection<Tare>(_tares.Take(200));
        }
        else
        {
            Tares = new ObservableCollection<Tare>(_tares.Where(i =>
                (i.vDescription ?? "").Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                (i.vSize ?? "").Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                (i.fTare ?? "").Contains(_filterText, StringComparison.OrdinalIgnoreCase)));
        }
        TaresFound = MessageTaresFound(Tares.Count, _tares.Count);
    }

    private string MessageTaresFound(int taresFound, int tares)
    {
        return Language.getInfo("message_showing") + " " + taresFound.ToString() + " " + Language.getInfo("message_of") + " " + tares.ToString();
    }
    #endregion
}
