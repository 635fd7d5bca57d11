/*
 * Runs a WPF login window with four panels (login, create account, forgot password, reset
 * password) that are switched by Visibility, plus a dialog host for messages. Before each server
 * action, handlers copy the IP and port boxes into shared static fields on Common.Common, call
 * UserRepository, deserialize the JSON reply with Newtonsoft and branch on its code. A successful
 * login writes the user's data into session entries, opens MainWindow and closes this window. The
 * chosen language fills every label, hint and tooltip through Common.Language.getInfo. The
 * server-mode toggle switches between an editable saved server address and a locked local one.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using Validation = TR.Zenrenor.Weigh.Common.Validation;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    /// <summary>
    /// Lógica de interacción para LoginInventory.xaml
    /// </summary>
    public partial class LoginInventory : Window
    {
        /// <summary>
        /// Profile id parsed from the most recently checked profile radio button; only
        /// profile_Checked writes it.
        /// </summary>
        public int idUserProfile;
        public LoginInventory()
        {
            // InitializeComponent must run first because every following call reads or writes
            // named controls from the XAML.
            InitializeComponent();
            toggleIsServerMode.IsChecked = Common.Common.SERVER_MODE;
            selectLanguage();
            showFormLogin();
            // This runs after selectLanguage, so the combo box ends on the index that
            // Common.Language.selectLanguage returns for "es-MX", whatever culture selectLanguage
            // picked. Changing SelectedIndex can also raise cbxLanguage_SelectionChanged.
            cbxLanguage.SelectedIndex = Common.Language.selectLanguage("es-MX");
        }

        /// <summary>
        /// Sends the already-hashed credentials and branches on the reply code. A null reply makes
        /// the ?. comparisons false, so it falls through to the invalid-user message. Any exception
        /// from the request or from deserialization is caught and shown as a connection error
        /// instead of escaping this async void method.
        /// </summary>
        public async void LoginUser(User user)
        {
            try
            {
                string response = await UserRepository.login(user);
                ResponseDataGeneric<User> responseLogin = JsonConvert.DeserializeObject<ResponseDataGeneric<User>>(response);
                if (responseLogin?.code == Common.Common.CODE_SUCCESS)
                {
                    // Each session entry comes from the deserialized user, except for the
                    // inventory and warehouse ids. Those two do not come from the reply; both are
                    // set to ID_ONE as text.
                    Common.Common.createSession(Common.Common.SESSION_ID_USER, responseLogin.data.idUser);
                    Common.Common.createSession(Common.Common.SESSION_TOKEN, responseLogin.data.vToken);
                    Common.Common.createSession(Common.Common.SESSION_ID_USER_PROFILE, responseLogin.data.idUserProfile);
                    Common.Common.createSession(Common.Common.SESSION_USER_EMAIL, responseLogin.data.vEmail);
                    Common.Common.createSession(Common.Common.SESSION_USER_NAME, responseLogin.data.vName);
                    Common.Common.createSession(Common.Common.SESSION_ID_INVENTORY, Common.Common.ID_ONE.ToString());
                    Common.Common.createSession(Common.Common.SESSION_ID_WAREHOUSE, Common.Common.ID_ONE.ToString());
                    var mainMenu = new MainWindow();
                    mainMenu.Show();
                    // The login window is closed only after the main window has been shown.
                    this.Close();
                }
                else if (responseLogin?.code == Common.Common.CODE_SERVER_NOT_FOUND)
                {
                    // On a server-not-found code, the server's own message text is shown rather
                    // than a localized one.
                    showMessage(responseLogin.message);
                }
                else
                {
                    showMessage(Common.Language.getInfo("message_user_invalid"));
                }
            }
            catch
            {
                showMessage(Common.Language.getInfo("message_server_error_connection"));
            }
        }

        private void toggleIsServerMode_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked share this body, so showServerMode always receives the
            // toggle's current state. IsChecked.Value assumes the toggle is never in its
            // indeterminate null state.
            var toggleButton = (ToggleButton)sender;
            if (toggleButton != null)
            {
                showServerMode(toggleButton.IsChecked.Value);
            }
        }

        private void toggleIsServerMode_Unchecked(object sender, RoutedEventArgs e)
        {
            var toggleButton = (ToggleButton)sender;

            if (toggleButton != null)
            {
                showServerMode(toggleButton.IsChecked.Value);
            }
        }

        /// <summary>
        /// Keeps SERVER_MODE and MODE_LOCAL as opposites. Server mode refills the boxes from the
        /// saved IP_SERVER and PORT_SERVER and lets the user edit them. Local mode shows this
        /// machine's IPv4 address and a fixed port, and locks both boxes. Both branches leave
        /// serverConfiguration visible.
        /// </summary>
        public void showServerMode(Boolean isModeServer)
        {
            Common.Common.SERVER_MODE = isModeServer;
            if (isModeServer)
            {
                serverConfiguration.Visibility = Visibility.Visible;
                vIP.Text = Common.Common.IP_SERVER;
                vPort.Text = Common.Common.PORT_SERVER;
                Common.Common.MODE_LOCAL = false;
                vPort.IsEnabled = true;
                vIP.IsEnabled = true;
            }
            else
            {
                serverConfiguration.Visibility = Visibility.Visible;
                vIP.Text = Common.Common.GetIPv4Address();
                vPort.Text = "8888";
                Common.Common.MODE_LOCAL = true;
                vPort.IsEnabled = false;
                vIP.IsEnabled = false;
            }
        }

        private void profile_Checked(object sender, RoutedEventArgs e)
        {
            var radioButton = (RadioButton)sender;
            if (radioButton.IsChecked == true)
            {
                // Each profile radio button's DataContext must render as an integer string.
                // Otherwise Int32.Parse throws, and a null DataContext throws before parsing.
                idUserProfile = Int32.Parse(radioButton.DataContext.ToString());
            }
        }

        private void only_numbers_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput fires before the text reaches the box, and setting Handled to true
            // discards it. For example, typing "7" matches and is kept, while "a" does not match
            // and is dropped.
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void ip_validate_PreviewTextInput(object sender, TextCompositionEventArgs e) { }

        private void LowercaseTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox? textBox = sender as TextBox;
            if (textBox != null)
            {
                // Replacing Text resets the caret, so the caret is moved to the end afterwards.
                // For example, typing "AbC" leaves "abc" with the caret at 3.
                textBox.Text = textBox.Text.ToLower();
                textBox.CaretIndex = textBox.Text.Length;
            }
        }

        /// <summary>
        /// Resets the login panel, clearing both credentials and hiding the other three panels and
        /// the forgot-password link.
        /// </summary>
        public void showFormLogin()
        {
            vEmail.Text = String.Empty;
            vPassword.Password = String.Empty;
            contentLogin.Visibility = Visibility.Visible;
            serverConfiguration.Visibility = Visibility.Hidden;
            // serverConfiguration was hidden just above, but both branches of showServerMode make
            // it visible again, so the panel ends up shown. In server mode, this call also
            // overwrites the IP and port boxes from the statics.
            showServerMode((bool)toggleIsServerMode.IsChecked);
            contentCreateAccount.Visibility = Visibility.Hidden;
            contentForgotPassword.Visibility = Visibility.Hidden;
            contentResetPassword.Visibility = Visibility.Hidden;
            // The terms link is shown only when NetworkInterface reports at least one usable
            // network connection.
            sTermsConditions.Visibility = NetworkInterface.GetIsNetworkAvailable() ? Visibility.Visible : Visibility.Hidden;
            sForgotPassword.Visibility = Visibility.Hidden;
            vEmail.Focus();
        }

        /// <summary>
        /// Switches panels without clearing any fields; btnsCreateAccount_Click clears them before
        /// calling this.
        /// </summary>
        public void showCreateAccount()
        {
            contentLogin.Visibility = Visibility.Hidden;
            contentCreateAccount.Visibility = Visibility.Visible;
            contentForgotPassword.Visibility = Visibility.Hidden;
            contentResetPassword.Visibility = Visibility.Hidden;
        }

        public void showFormForgotPassword()
        {
            contentLogin.Visibility = Visibility.Hidden;
            contentCreateAccount.Visibility = Visibility.Hidden;
            contentForgotPassword.Visibility = Visibility.Visible;
            contentResetPassword.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Clears and focuses the reset fields each time, so a token or password from an earlier
        /// attempt does not carry over.
        /// </summary>
        public void showResetPassword()
        {
            contentLogin.Visibility = Visibility.Hidden;
            contentCreateAccount.Visibility = Visibility.Hidden;
            contentForgotPassword.Visibility = Visibility.Hidden;
            contentResetPassword.Visibility = Visibility.Visible;
            vEmailResetPassword.Text = String.Empty;
            vPasswordResetPassword.Password = String.Empty;
            vPasswordResetPasswordConfirmed.Password = String.Empty;
            vTokenResetPassword.Text = String.Empty;
            vEmailResetPassword.Focus();
        }

        private void sTermsConditions_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Saves the typed address first, as the other navigation handlers do, so later refills
            // from the statics keep what the user entered.
            Common.Common.PORT_SERVER = vPort.Text;
            Common.Common.IP_SERVER = vIP.Text;
            ProcessStartInfo cmdsi = new ProcessStartInfo("cmd")
            {
                CreateNoWindow = true
            };
            // "cmd /c start" opens the terms address with the system's default handler.
            // CreateNoWindow keeps the console from appearing.
            cmdsi.Arguments = "/c start " + Common.Common.URL_TERMS_AND_CONDITIONS;
            Process.Start(cmdsi);
        }

        private void sForgotPassword_MouseDown(object sender, MouseButtonEventArgs e)
        {
            showFormForgotPassword();
        }

        private void sReturnLogin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The typed address must be saved before showFormLogin: in server mode it reloads the
            // boxes from IP_SERVER and PORT_SERVER, which would otherwise discard the edits.
            Common.Common.PORT_SERVER = vPort.Text;
            Common.Common.IP_SERVER = vIP.Text;
            showFormLogin();
        }

        private void btnsCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            Common.Common.PORT_SERVER = vPort.Text;
            Common.Common.IP_SERVER = vIP.Text;
            vNameCreateAccount.Text = string.Empty;
            vEmailCreateAccount.Text = string.Empty;
            vPasswordCreateAccount.Password = string.Empty;
            vPasswordCreateAccountConfirmed.Password = string.Empty;
            // Runs after the fields are cleared, so the rule indicators reflect the empty password
            // rather than values left from an earlier visit.
            validatePassword(vPasswordCreateAccount.Password);
            showCreateAccount();
        }

        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Common.Common.IP_SERVER = vIP.Text;
            Common.Common.PORT_SERVER = vPort.Text;
            // The statics are set before this check, so the login that follows reads the address
            // the user typed. Only the MD5 hash of the password is placed on the User object.
            if (Validation.ValidLogin(vEmail.Text, vPassword.Password))
            {
                User user = new();
                user.Email = vEmail.Text;
                user.Password = Validation.CreateMD5(vPassword.Password);
                // This call is not awaited; LoginUser is async void, so the handler returns at
                // once while the login continues.
                LoginUser(user);
            }
            else
            {
                showMessage(Common.Language.getInfo("message_user_invalid"));
            }
        }

        private async void btnCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            Common.Common.PORT_SERVER = vPort.Text;
            Common.Common.IP_SERVER = vIP.Text;
            // Checks run in a fixed order, and the first failure shows its message and stops. An
            // empty confirmation and a mismatched one both show the same message.
            if (vNameCreateAccount.Text == "")
            {
                showMessage(Common.Language.getInfo("message_enter_name"));
                return;
            }

            if (vEmailCreateAccount.Text == "")
            {
                showMessage(Common.Language.getInfo("message_enter_email"));
                return;

            }

            if (!Validation.EmailIsValid(vEmailCreateAccount.Text))
            {
                showMessage(Common.Language.getInfo("message_enter_valid_email"));
                return;

            }

            if (vPasswordCreateAccount.Password == "")
            {
                showMessage(Common.Language.getInfo("message_enter_password"));
                return;

            }

            if (!Validation.PasswordIsValid(vPasswordCreateAccount.Password))
            {
                showMessage(Common.Language.getInfo("message_enter_valid_password"));
                return;

            }


            if (vPasswordCreateAccountConfirmed.Password == "")
            {
                showMessage(Common.Language.getInfo("message_confirm_password"));
                return;

            }

            if (vPasswordCreateAccountConfirmed.Password != vPasswordCreateAccount.Password)
            {
                showMessage(Common.Language.getInfo("message_confirm_password"));
                return;

            }

            // Builds a new master account with id ID_ZERO, the master profile and a hashed
            // password. Creation and LastUpdate are both set to local time formatted as
            // "yyyy-MM-dd HH:mm:ss".
            User user = new User
            {
                UserId = Common.Common.ID_ZERO,
                UserProfileId = Common.Common.ID_USER_PROFILE_MASTER,
                Name = vNameCreateAccount.Text,
                Email = vEmailCreateAccount.Text,
                Password = Validation.CreateMD5(vPasswordCreateAccount.Password),
                Token = "",
                Status = Common.Common.STATUS_SUCCESS,
                Creation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                isMaster = true
            };

            try
            {
                Response response = JsonConvert.DeserializeObject<Response>(await UserRepository.save(user));
                if (response?.code == Common.Common.CODE_SUCCESS)
                {
                    // The login form is reset before the success message, so the message dialog
                    // opens on top of the cleared login panel.
                    showFormLogin();
                    showMessage(Common.Language.getInfo("user_created_successfully"));

                }
                else if (response?.code == Common.Common.CODE_USER_MASTER_EXIST)
                {
                    // The localized text holds a {0} placeholder, which String.Format replaces
                    // with a line break.
                    showMessage(string.Format(Common.Language.getInfo("message_user_master_exist"), "\n"));
                }
                else
                {

                    showMessage(Common.Language.getInfo("message_not_save"));

                }
            }
            catch (Exception ex)
            {
                showMessage(Common.Language.getInfo("message_server_error_connection"));
            }
        }

        private async void btnSendPassword_Click(object sender, RoutedEventArgs e)
        {
            Common.Common.PORT_SERVER = vPort.Text;
            Common.Common.IP_SERVER = vIP.Text;
            // Only when ValidSendPassword accepts the email is the forgot request sent. A success
            // code moves to the reset panel, and any other code shows a send error.
            if (Validation.ValidSendPassword(vEmailForgotPassword.Text))
            {
                User user = new();
                user.Email = vEmailForgotPassword.Text;

                Response response = JsonConvert.DeserializeObject<Response>(await UserRepository.forgot(user));
                if (response?.code == Common.Common.CODE_SUCCESS)
                {
                    showResetPassword();
                    showMessage(Common.Language.getInfo("user_token_sent"));
                }
                else
                {
                    showMessage(Common.Language.getInfo("message_error_send_information"));
                }

            }
            else
            {
                showMessage(Common.Language.getInfo("message_enter_all_information"));
            }
        }

        private void btnResetPassword_Click(object sender, RoutedEventArgs e)
        {
            // Stores the typed address in the shared statics.
            Common.Common.PORT_SERVER = vPort.Text;
            Common.Common.IP_SERVER = vIP.Text;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCloseMessage_Click(object sender, RoutedEventArgs e)
        {
            // Closes the message dialog that showMessage opened.
            dgContent.IsOpen = false;
        }

        /// <summary>
        /// Uses the OS culture name, for example "es-MX", unless Common.Common.language_default is
        /// non-empty, in which case that value wins.
        /// </summary>
        public void selectLanguage()
        {
            string language = System.Globalization.CultureInfo.CurrentCulture.Name;
            if (Common.Common.language_default != "")
            {
                language = Common.Common.language_default;
            }
            // Setting SelectedIndex can raise cbxLanguage_SelectionChanged, which also calls
            // loadLanguage, so the texts may be loaded twice.
            cbxLanguage.SelectedIndex = Common.Language.selectLanguage(language);

            loadLanguage();
        }

        private void cbxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each combo item is cast to ComboBoxItem, and its DataContext holds the language
            // code. A DataContext that is not a string gives null, and the selection is then
            // ignored.
            var language = ((ComboBoxItem)cbxLanguage.SelectedItem).DataContext as string;
            if (language != null)
            {
                cbxLanguage.SelectedIndex = Common.Language.selectLanguage(language);
                loadLanguage();
            }
        }

        /// <summary>
        /// Refreshes the texts of all four panels and the message dialog; it is called after every
        /// language selection in this window. Where a resource string holds the literal text
        /// "&amp;#10;", it is replaced with a real newline; where it holds {0}, String.Format
        /// inserts one.
        /// </summary>
        public void loadLanguage()
        {
            login_general_title_app.Content = Common.Language.getInfo("general_title_app");
            login_general_subtitle_app.Content = String.Format(Common.Language.getInfo("general_subtitle_app"), "\n");
            user_login_subtitle.Content = Common.Language.getInfo("user_login_subtitle").Replace("&#10;", "\n");
            HintAssist.SetHint(vEmail, Common.Language.getInfo("user_general_email"));
            HintAssist.SetHint(vPassword, Common.Language.getInfo("user_general_password"));
            btnLogin.ToolTip = Common.Language.getInfo("user_login_login");
            txtBtnLogin.Text = Common.Language.getInfo("user_login_login");
            txtBtnLogin.ToolTip = Common.Language.getInfo("user_login_login");
            txtsBtnCreateAccount.Text = Common.Language.getInfo("user_general_create_account");
            btnsCreateAccount.ToolTip = Common.Language.getInfo("user_general_create_account");
            ServerMode.Text = Common.Language.getInfo("message_server");
            HintAssist.SetHint(vIP, Common.Language.getInfo("message_ip_server"));
            HintAssist.SetHint(vPort, Common.Language.getInfo("message_port"));
            user_login_forgot_password.Text = Common.Language.getInfo("user_general_forgot_password");
            user_general_tems_and_conditions.Text = Common.Language.getInfo("user_general_tems_and_conditions");

            createAccount_general_title_app.Content = Common.Language.getInfo("general_title_app").Replace("&#10;", "\n");
            createAccount_general_subtitle_app.Content = String.Format(Common.Language.getInfo("general_subtitle_app"), "\n");
            user_create_account_subtitle.Content = Common.Language.getInfo("user_create_account_subtitle");
            HintAssist.SetHint(vNameCreateAccount, Common.Language.getInfo("general_name"));
            HintAssist.SetHint(vEmailCreateAccount, Common.Language.getInfo("user_general_email"));
            HintAssist.SetHint(vPasswordCreateAccount, Common.Language.getInfo("user_general_password"));
            HintAssist.SetHint(vPasswordCreateAccountConfirmed, Common.Language.getInfo("user_confirm_password"));
            user_profile_admin.Content = Common.Language.getInfo("user_profile_admin");
            user_profile_operation.Content = Common.Language.getInfo("user_profile_operation");
            user_profile_storer.Content = Common.Language.getInfo("user_profile_storer");
            txtBtnCreateAccount.Text = Common.Language.getInfo("user_general_create_account");
            btnCreateAccount.ToolTip = Common.Language.getInfo("user_general_create_account");
            create_account_user_general_return_login.Text = Common.Language.getInfo("user_general_return_login");

            forgotPassword_general_title_app.Content = Common.Language.getInfo("general_title_app").Replace("&#10;", "\n");
            forgotPassword_general_subtitle_app.Content = String.Format(Common.Language.getInfo("general_subtitle_app"), "\n");
            user_forgot_password_subtitle.Content = Common.Language.getInfo("user_forgot_password_subtitle").Replace("&#10;", "\n");
            HintAssist.SetHint(vEmailForgotPassword, Common.Language.getInfo("user_general_email"));
            txtBtnForgotPassword.Text = Common.Language.getInfo("user_general_send_password");
            btnSendPassword.ToolTip = Common.Language.getInfo("user_general_send_password");
            forgot_password_user_general_return_login.Text = Common.Language.getInfo("user_general_return_login");

            user_reset_password_general_title_app.Content = Common.Language.getInfo("general_title_app").Replace("&#10;", "\n");
            user_reset_password_general_subtitle_app.Content = String.Format(Common.Language.getInfo("general_subtitle_app"), "\n");
            user_reset_password_subtitle.Content = Common.Language.getInfo("user_reset_password_subtitle").Replace("&#10;", "\n");
            HintAssist.SetHint(vEmailResetPassword, Common.Language.getInfo("user_general_email"));
            HintAssist.SetHint(vPasswordResetPassword, Common.Language.getInfo("user_general_password"));
            HintAssist.SetHint(vPasswordResetPasswordConfirmed, Common.Language.getInfo("user_confirm_password"));
            user_reset_password_return_login.Text = Common.Language.getInfo("user_general_return_login");
            txtBtnResetPassword.Text = Common.Language.getInfo("user_reset_password");
            btnResetPassword.ToolTip = Common.Language.getInfo("user_reset_password");

            txtbtnCloseMessage.Text = Common.Language.getInfo("message_close");
            btnCloseMessage.ToolTip = Common.Language.getInfo("message_close");
            // A fixed version suffix is appended to the localized label.
            version_app.Content = Common.Language.getInfo("general_version") + " 2.0.0";
        }

        /// <summary>
        /// Sets the text, makes the error content visible and opens dgContent;
        /// btnCloseMessage_Click closes it. The ShowDialog task is not awaited, so this method
        /// returns while the dialog is still open.
        /// </summary>
        public void showMessage(String message)
        {
            msgError.Text = message;
            dgError.Visibility = Visibility.Visible;
            DialogHostEx.ShowDialog(dgContent, dgContent.DialogContent);
        }

        /// <summary>
        /// This overload serves text-input events and the one below serves routed events; both
        /// recheck the current password.
        /// </summary>
        private void validateFormatOfPassword(object sender, TextCompositionEventArgs e)
        {
            validatePassword(vPasswordCreateAccount.Password);
        }

        /// <summary>
        /// Colours each rule label green when its check passes and red when it fails. The
        /// confirmation label turns green only when all three rules pass and the confirmation box
        /// holds the same password. For example, "Abcdefg1" with an empty confirmation gives three
        /// green labels and a red confirmation label.
        /// </summary>
        public void validatePassword(String password)
        {

            var hasNumber = Validation.hasNumber(password);
            var hasUpperChar = Validation.hasUpperChar(password);
            var hasMinimum8Chars = Validation.hasMinimum8Chars(password);
            password_has_number.Foreground = hasNumber ? Brushes.DarkGreen : Brushes.DarkRed;
            password_has_upperChar.Foreground = hasUpperChar ? Brushes.DarkGreen : Brushes.DarkRed;
            password_has_minimumChars.Foreground = hasMinimum8Chars ? Brushes.DarkGreen : Brushes.DarkRed;
            password_confirmPassword.Foreground = hasNumber && hasUpperChar && hasMinimum8Chars && password == vPasswordCreateAccountConfirmed.Password ? Brushes.DarkGreen : Brushes.DarkRed;
        }

        private void validateFormatOfPassword(object sender, RoutedEventArgs e)
        {
            validatePassword(vPasswordCreateAccount.Password);
        }
    }
}
