/*
 * Loads the full transaction history once, while the view model is being built, and exposes a
 * searchable window of it for binding. The constructor blocks on GetTransactions, keeps every
 * result in _transactions, and first shows at most 200 rows that have code, product name, type and
 * name set. Setting FilterText reruns ApplyFilter, which rebuilds Transactions from _transactions
 * and refreshes the "showing X of Y" text. The total Y always comes from the originally loaded
 * list.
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

public class HistoryTransactionViewModel : BaseViewModel
{
    #region properties
    private string _txtTxtSeach = Language.getInfo("message_search_by_code_product");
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
	
    /// <summary>
    /// Holds the load task; besides the constructor, ApplyFilter reads its Result again to get the
    /// total count.
    /// </summary>
    public Task<List<Transaction>> allTransactions { get; set; }
    public ObservableCollection<Transaction> _transactions { get; set; }
    public string _transactionsFound { get; set; }

    private ObservableCollection<Transaction> _filteredTransactions;
    public ObservableCollection<Transaction> Transactions
    {
        get { return _filteredTransactions; }
        private set
        {
            _filteredTransactions = value;
            OnPropertyChanged("Transactions");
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

    public string TransactionsFound
    {
        get
        {
            return _transactionsFound;
        }
        set
        {
            _transactionsFound = value;
            OnPropertyChanged("TransactionsFound");
        }
    }
    #endregion
    
    public HistoryTransactionViewModel()
    {
        allTransactions = GetTransactions();
        // Result blocks the constructor until the repository call and JSON parsing finish; a
        // non-success reply yields an empty list, so the window starts empty.
        _transactions = new ObservableCollection<Transaction>(allTransactions.Result.ToList());
        // Rows missing any of the four searched fields are left out of the first window, the same
        // check ApplyFilter applies when text is typed.
        var pItems = _transactions.Where(i => i.vCode != null && i.vProductName != null && i.iTransactionType != null && i.vName != null).ToList();
        _filteredTransactions = new ObservableCollection<Transaction>(pItems.Take(200));
        // For example, 350 loaded rows of which 300 are complete give "showing 200 of 350" in the
        // localized words.
        TransactionsFound = MessageTransactionsFound(_filteredTransactions.Count, allTransactions.Result.Count);
    }
    
    #region methods
    private static async Task<List<Transaction>> GetTransactions()
    {
        var result = await TransactionRepository.folios(Common.Common.ID_ZERO);
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Transaction>>>(result);

        // The null-conditional covers a reply that deserializes to null; that case and any code
        // other than CODE_SUCCESS return an empty list instead of throwing.
        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }

        return new List<Transaction>();
    }
    
    private void ApplyFilter()
    {
        try
        {
            // Nothing is loaded yet, so there is nothing to filter and the count text stays as it
            // is.
            if (_transactions == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_filterText))
            {
                // Clearing the search shows the first 200 loaded rows in load order, without the
                // completeness check.
                Transactions = new ObservableCollection<Transaction>(_transactions.Take(200));
            }
            else
            {

                // Matches case-insensitively on any of the four fields, and the result is not
                // capped at 200; typing "ab" keeps a row whose vName is "ABC" even if its code
                // does not match.
                var filteredItems = _transactions.Where(i => i.vCode != null && i.vProductName != null && i.iTransactionType != null && i.vName != null).ToList()
                    .Where(i => i.vCode.Contains(_filterText, StringComparison.OrdinalIgnoreCase) || 
                                i.vProductName.Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                                i.iTransactionType.Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                                i.vName.Contains(_filterText, StringComparison.OrdinalIgnoreCase)
                                ).ToList();
                Transactions = new ObservableCollection<Transaction>(filteredItems);
                
            }
            TransactionsFound = MessageTransactionsFound(Transactions.Count, allTransactions.Result.Count);
        }
        catch (Exception ex)
        {
            string error = ex.Message;
        }
    }
    
    private string MessageTransactionsFound(int transactionsFound, int transactions){
        // Joins the localized "showing" and "of" words and both numbers with single spaces, e.g.
        // "<showing> 12 <of> 350".
        return Language.getInfo("message_showing") + " " + transactionsFound.ToString() + " " + Language.getInfo("message_of") +" "+ transactions.ToString();
    }

    #endregion
}
