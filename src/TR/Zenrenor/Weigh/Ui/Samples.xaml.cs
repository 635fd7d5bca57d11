/*
 * Hosts the sampling screen for one product. Each load builds a fresh SamplesViewModel from the
 * alert service and the product, and each unload runs that model's CommunicationDisconectCommand.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Services;
using TR.Zenrenor.Weigh.Viewmodels;

namespace TR.Zenrenor.Weigh.Ui
{
    public partial class Samples : UserControl
    {
        private IDialogAlert _dialogAlert;
        private Product _product;

        public Samples(IDialogAlert dialogAlert, Models.Product product)
        {
            InitializeComponent();
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;
            _dialogAlert = dialogAlert;
            _product = product;
        }

        private void UC_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as SamplesViewModel;
            if (model != null)
            {
                model.CommunicationDisconectCommand.Execute(null);
            }
        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DataContext = new SamplesViewModel(this._dialogAlert, this._product);
            }
            catch (Exception ex)
            {
                String message = ex.Message;
            }
        }

        /// <summary>
        /// Only the text just typed is tested, so "7" passes and "a" is blocked, because setting
        /// e.Handled to true stops the character from reaching the box.
        /// </summary>
        private void only_numbers_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }
    }
}
