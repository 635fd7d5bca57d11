/*
 * Shows the settings screen by creating a new SettingsViewModel with the alert service on every
 * load, and on unload runs that model's CommunicationDisconectCommand; if no model was created,
 * the as-cast yields null and the unload does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TR.Zenrenor.Weigh.Services;
using TR.Zenrenor.Weigh.Viewmodels;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class Settings : System.Windows.Controls.UserControl
    {
        private IDialogAlert _dialogAlert;

        public Settings(IDialogAlert dialogAlert)
        {
            InitializeComponent();
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;
            _dialogAlert = dialogAlert;
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as SettingsViewModel;
            if (model != null)
            {
                model.CommunicationDisconectCommand.Execute(null);
            }
        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // An exception from the view model constructor is caught here and leaves
                // DataContext unset, which also turns the unload step into a no-op.
                this.DataContext = new SettingsViewModel(this._dialogAlert);
            }
            catch (Exception ex)
            {
                String message = ex.Message;
            }
        }
    }
}
