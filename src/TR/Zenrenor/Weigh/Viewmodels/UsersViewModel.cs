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
    public Task<List<User>> allUsers { get; set; }
    public ObservableCollection<User> _users { get; set; }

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
            ApplyFilter();
        }
    }

    private string _usersFound;
    public string UsersFound
    {
        get { return _usersFound; }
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
        _users = new ObservableCollection<User>(allUsers.Result.ToList());
        _filteredUsers = new ObservableCollection<User>(_users.Take(200));
        UsersFound = MessageUsersFound(_filteredUsers.Count, _users.Count);
    }

    #region methods
    private static async Task<List<User>> GetUsers()
    {
        var result = await UserRepository.users();
        var response = JsonConvert.DeserializeObject<ResponseDataGeneric<List<User>>>(result);

        if (response?.code == Common.Common.CODE_SUCCESS)
        {
            return response.data;
        }

        return new List<User>();
    }

    private void ApplyFilter()
    {
        if (string.IsNullOrEmpty(_filterText))
        {
            Users = new ObservableCollection<User>(_users.Take(200));
        }
        else
        {
            Users = new ObservableCollection<User>(_users.Where(i =>
                (i.vName ?? "").Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                (i.vEmail ?? "").Contains(_filterText, StringComparison.OrdinalIgnoreCase) ||
                (i.vProfile ?? "").Contains(_filterText, StringComparison.OrdinalIgnoreCase)));
        }
        UsersFound = MessageUsersFound(Users.Count, _users.Count);
    }

    private string MessageUsersFound(int usersFound, int users)
    {
        return Language.getInfo("message_showing") + " " + usersFound.ToString() + " " + Language.getInfo("message_of") + " " + users.ToString();
    }
    #endregion
}
