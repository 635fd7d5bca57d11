/*
 * Provides the form for creating a user and for viewing an existing user's details. LoadInfo
 * clears the form for a new entry, and LoadInfoDetail fills it from the user-detail request and
 * locks the email box. Profile radio buttons write the chosen profile id into idUserProfile, and
 * btnSave_Click reads it. On save, the inputs are checked, the email is compared with the full
 * user list, and a new user record is sent to the repository. The password rule indicators are
 * recoloured whenever validatePassword runs.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class User : UserControl
    {
        /// <summary>
        /// These two properties are assigned only inside btnSave_Click, where they hold the user
        /// list used for the duplicate-email check.
        /// </summary>
        public Task<List<Models.User>> allUsers { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<TR.Zenrenor.Weigh.Models.User> _users { get; set; }
        /// <summary>
        /// Set by profile_Checked. The value 0 means no profile has been chosen, and btnSave_Click
        /// refuses to save in that case.
        /// </summary>
        public int idUserProfile = 0;

        public User()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the form in new-user state: all fields empty, no profile chosen, and email
        /// editable.
        /// </summary>
        public async void LoadInfo()
        {
            vName.Text = string.Empty;
            vEmail.Text = string.Empty;
            vPassword.Password = string.Empty;
            vPasswordConfirmed.Password = string.Empty;
            user_profile_operation.IsChecked = false;
            user_profile_storer.IsChecked = false;
            this.idUserProfile = 0;
            // With the empty password, every rule indicator is painted dark red.
            validatePassword(vPassword.Password);

            IsEnable(true);
        }

        public async void LoadInfoDetail(int idUser)
        {
            // The passwords are cleared before the request, so a failed load does not leave the
            // previous user's password in the boxes.
            vPassword.Password = string.Empty;
            vPasswordConfirmed.Password = string.Empty;

            try
            {
                var userDetail = JsonConvert.DeserializeObject<ResponseDataGeneric<Models.User>>(await UserRepository.userDetail(idUser));
                if (userDetail?.code == Common.Common.CODE_SUCCESS)
                {
                    vName.Text = userDetail?.data.vName;
                    vEmail.Text = userDetail?.data.vEmail;
                    vPassword.Password = userDetail?.data.vPassword;
                    vPasswordConfirmed.Password = userDetail?.data.vPassword;

                    // The profile id arrives as a string, and null becomes 0. For example, "2"
                    // checks the operation radio and "3" checks the storer radio. Any other value
                    // checks neither radio and does not uncheck one that is already checked.
                    int idProfile = userDetail?.data.idUserProfile != null ? int.Parse(userDetail.data.idUserProfile) : 0;
                    switch (idProfile)
                    {
                        case 2:
                            user_profile_operation.IsChecked = true;
                            break;
                        case 3:
                            user_profile_storer.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ((MainWindow?)Window.GetWindow(this))?.showMessage(Common.Language.getInfo("message_error_load_information"));
            }
            // Runs after both success and failure, so the email box stays read-only in detail
            // view.
            IsEnable(false);
        }

        /// <summary>
        /// Only the email box is toggled; the other fields stay editable either way.
        /// </summary>
        public void IsEnable(bool IsEnable)
        {
            vEmail.IsEnabled = IsEnable;
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindow? mainWindow = (MainWindow?)Window.GetWindow(this);
            // The checks run in a fixed order, and the first one that fails shows its message and
            // ends the handler without saving.
            if (vName.Text == "")
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_enter_name"));
                return;
            }
            if (vEmail.Text == "")
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_enter_email"));
                return;
            }
            if (!Common.Validation.EmailIsValid(vEmail.Text))
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_enter_valid_email"));
                return;
            }
            if (vPassword.Password == "")
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_enter_password"));
                return;
            }
            if (!Common.Validation.PasswordIsValid(vPassword.Password))
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_enter_valid_password"));
                return;
            }
            if (vPasswordConfirmed.Password == "")
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_confirm_password"));
                return;
            }
            // A confirmation that is empty and one that does not match both show the same message.
            if (vPasswordConfirmed.Password != vPassword.Password)
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_confirm_password"));
                return;
            }
            if (this.idUserProfile == 0)
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_select_profile"));
                return;
            }

            allUsers = GetUsers();
            _users = new System.Collections.ObjectModel.ObservableCollection<TR.Zenrenor.Weigh.Models.User>((await allUsers).ToList());
            // The email match is an exact, case-sensitive string comparison. Because GetUsers
            // returns an empty list on failure, a failed listing lets this check pass.
            var result = _users.Where(i => i.vEmail == vEmail.Text).ToList();
            if (result.Count > 0)
            {
                // The entered email and a newline are passed as format arguments {0} and {1} of
                // the localized message.
                mainWindow?.showMessage(string.Format(Common.Language.getInfo("message_user_already_exist"), vEmail.Text, "\n"));
                return;
            }

            Models.User objUser = new Models.User();
            objUser.UserId = Common.Common.ID_ZERO;
            objUser.UserProfileId = this.idUserProfile;
            objUser.Name = vName.Text;
            objUser.Email = vEmail.Text;
            // The password is stored as the output of Common.Validation.CreateMD5, not as the
            // typed text.
            objUser.Password = Common.Validation.CreateMD5(vPassword.Password);
            objUser.Token = "";
            objUser.Status = Common.Common.STATUS_SUCCESS;
            // Creation and LastUpdate are both stamped with local time as text in yyyy-MM-dd
            // HH:mm:ss form.
            objUser.Creation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            objUser.LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            objUser.isMaster = false;

            string json = await UserRepository.saveToGroup(objUser);
            var saveResponse = JsonConvert.DeserializeObject<Response>(json);

            // On success, mainWindow.Users() is called before the confirmation message; any other
            // response code shows the not-saved message.
            if (saveResponse?.code == Common.Common.CODE_SUCCESS)
            {
                mainWindow?.Users();
                mainWindow?.showMessage(Common.Language.getInfo("user_created_successfully"));
                return;
            }
            else
            {
                mainWindow?.showMessage(Common.Language.getInfo("message_not_save"));
                return;
            }
        }

        /// <summary>
        /// Returns the users from the repository only when the response code is success. A
        /// different code or any exception, including a parsing failure, yields an empty list
        /// instead of an error.
        /// </summary>
        private static async Task<List<TR.Zenrenor.Weigh.Models.User>> GetUsers()
        {
            try
            {
                var users = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Models.User>>>(await UserRepository.users());

                if (users?.code == Common.Common.CODE_SUCCESS)
                    return users.data;
                else
                    return new List<Models.User>();
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                return new List<Models.User>();
            }
        }

        /// <summary>
        /// The profile id is taken from the DataContext of the radio button that raised the event,
        /// which must be a numeric string. For example, "3" sets idUserProfile to 3, and a
        /// non-numeric value makes int.Parse throw.
        /// </summary>
        private void profile_Checked(object sender, RoutedEventArgs e)
        {
            var radio = (RadioButton)sender;
            if (radio.IsChecked == true)
            {
                this.idUserProfile = int.Parse((string)radio.DataContext);
            }
        }

        /// <summary>
        /// Applies localized hints, radio labels and save-button text. The supervisor radio uses
        /// the key message_supervisor.
        /// </summary>
        public void loadLanguage()
        {
            HintAssist.SetHint(vName, Common.Language.getInfo("general_name"));
            HintAssist.SetHint(vEmail, Common.Language.getInfo("general_email"));
            HintAssist.SetHint(vPassword, Common.Language.getInfo("user_general_password"));
            HintAssist.SetHint(vPasswordConfirmed, Common.Language.getInfo("user_confirm_password"));
            user_profile_supervisor.Content = Common.Language.getInfo("message_supervisor");
            user_profile_admin.Content = Common.Language.getInfo("user_profile_admin");
            user_profile_operation.Content = Common.Language.getInfo("user_profile_operation");
            user_profile_storer.Content = Common.Language.getInfo("user_profile_storer");
            btnSave.ToolTip = Common.Language.getInfo("general_save");
            txtBtnSave.Text = Common.Language.getInfo("general_save");
        }

        /// <summary>
        /// Both validateFormatOfPassword overloads rerun validatePassword on the current password
        /// box, so XAML can attach the check to text-input events as well as plain routed events.
        /// </summary>
        private void validateFormatOfPassword(object sender, TextCompositionEventArgs e)
        {
            validatePassword(vPassword.Password);
        }

        /// <summary>
        /// Colours each rule indicator dark green when its rule holds and dark red otherwise. For
        /// example, "Abcdefg1" passes the number, upper-case and eight-character checks.
        /// </summary>
        public void validatePassword(string password)
        {
            bool valid_number = Common.Validation.hasNumber(password);
            bool valid_upperChar = Common.Validation.hasUpperChar(password);
            bool valid_minimumChars = Common.Validation.hasMinimum8Chars(password);

            password_has_number.Foreground = valid_number ? Brushes.DarkGreen : Brushes.DarkRed;
            password_has_upperChar.Foreground = valid_upperChar ? Brushes.DarkGreen : Brushes.DarkRed;
            password_has_minimumChars.Foreground = valid_minimumChars ? Brushes.DarkGreen : Brushes.DarkRed;
            // The confirmation indicator turns green only when all three rules pass and the
            // confirmation box holds exactly the same text.
            password_confirmPassword.Foreground = (valid_number && valid_upperChar && valid_minimumChars && (password == vPasswordConfirmed.Password)) ? Brushes.DarkGreen : Brushes.DarkRed;
        }

        private void validateFormatOfPassword(object sender, RoutedEventArgs e)
        {
            validatePassword(vPassword.Password);
        }
    }
}
