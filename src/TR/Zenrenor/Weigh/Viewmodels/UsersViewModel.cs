/*
 * Loads all users once, in the constructor, by waiting on UserRepository synchronously. The full
 * list is kept in _users, and Users starts with its first 200. Assigning FilterText rebuilds
 * Users. An empty text returns to the first 200. Any other text keeps every user whose name, email
 * or profile contains it, ignoring case, and is not capped. UsersFound then gives the visible
 * count against the full count, such as 200 of 900, joined by the texts for message_showing and
 * message_of.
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
/// Lists the users of the group with a case-insensitive text search and a "showing X of Y" count.
/// </summary>
public class UsersViewModel : BaseViewModel
{
    #region properties
    /// <summary>
    /// Looked up once, when the object is constructed. A language switch afterwards has to assign
    /// the property.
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
    /// The task is kept. Once the constructor has read .Result it is complete, so later reads
    /// return at once.
    /// </summary>
    public Task<List<User>> allUsers { get; set; }
    public ObservableCollection<User> _users { get; set; }
    public string _usersFound { get; set; }

    /// <summary>
    /// The constructor fills this field without the setter, so no PropertyChanged fires for the
    /// initial list. Bindings read it when they attach.
    /// </summary>
    private ObservableCollection<User> _filteredUsers;
    public ObservableCollection<User> Users
    {
        get { return _filteredUsers; }
        private set
        {
            _filteredUsers = value;
            OnPropertyChanged("Users");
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
            // The whole list is scanned again on every assignment.
            ApplyFilter();
        }
    }

    public string UsersFound
    {
        get
        {
            return _usersFound;
        }
        set
        {
            _usersFound = value;
            OnPropertyChanged("UsersFound");
        }
    }
    #endregion

    public UsersViewModel()
    {
        allUsers = GetUsers();
        // Blocks until UserRepository returns. An exception from GetUsers reaches the caller
        // wrapped in an AggregateException.
        _users = new ObservableCollection<User>(allUsers.Result.ToList());
        _filteredUsers = new ObservableCollection<User>(_users.Take(200));
        // For example, 900 users give 200 of 900, and 12 users give 12 of 12.
        UsersFound = MessageUsersFound(_filteredUsers.Count, allUsers.Result.Count);
    }

    #region methods
    private static async Task<List<User>> GetUsers()
    {
        var result = await UserRepository.users();
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<User>>>(result);

        // A null reply or any code other than success produces an empty list, giving 0 of 0.
        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }

        return new List<User>();
    }

    private void ApplyFilter()
    {
        try
        {
            if (_users == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_filterText))
            {
                // An empty or null filter restores the startup view of the first 200.
                Users = new ObservableCollection<User>(_users.Take(200));
            }
            else
            {
                // Users whose name, email or profile is null never match a search, though they can
                // appear unfiltered. For example, "ADMIN" matches a profile of "Administrator",
                // and "@ex" matches an email containing "@ex".
                var filteredItems = _users.Where(i => i.vName != null && i.vEmail != null && i.vProfile != null).ToList()
                    .Where(i => i.vName.Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                                i.vEmail.Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                                i.vProfile.Contains(_filterText, StringComparison.OrdinalIgnoreCase)
                                ).ToList();
                Users = new ObservableCollection<User>(filteredItems);
            }
            // The total always comes from allUsers, so it stays fixed even if _users is replaced.
            UsersFound = MessageUsersFound(Users.Count, allUsers.Result.Count);
        }
        catch (Exception ex)
        {
            // On any exception, Users and UsersFound keep their previous values.
            string error = ex.Message;
        }
    }

    private string MessageUsersFound(int usersFound, int users)
    {
        // Separates the parts with single spaces, so the wording comes from the two language keys.
        return Language.getInfo("message_showing") + " " + usersFound.ToString() + " " + Language.getInfo("message_of") + " " + users.ToString();
    }
    #endregion
}
