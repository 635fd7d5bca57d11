/*
 * Fills the dashboard from two DashboardRepository calls, each deserialized as ResponseDataGeneric
 * and used only when its code equals Common.CODE_SUCCESS.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Ui
{
    /// <summary>
    /// The totals of products, transactions and folios, and the products updated last.
    /// </summary>
    public partial class Dashboard : UserControl
    {
        public Dashboard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF can raise Loaded again when the control re-enters the visual tree, so each time the
        /// data is fetched anew.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadInfo();
        }

        /// <summary>
        /// A failed request, a null response or a non-success code leaves the totals and the grid empty.
        /// </summary>
        public async void LoadInfo()
        {
            try
            {
                ResponseDataGeneric<Totals>? totals = JsonConvert.DeserializeObject<ResponseDataGeneric<Totals>>(await DashboardRepository.totals());
                // A non-success or null reply assigns nothing, so totals from an earlier load stay
                // on screen.
                if (totals?.code == Common.Common.CODE_SUCCESS)
                {
                    iTotalProducts.Text = totals.data.iTotalProducts;
                    iTotalTransactions.Text = totals.data.iTotalTransactions;
                    iTotalFolios.Text = totals.data.iTotalFolios;
                }

                // This request runs only after the totals call finishes. An exception there, such
                // as malformed JSON, skips it entirely.
                ResponseDataGeneric<List<Models.Dashboard>>? products = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Models.Dashboard>>>(await DashboardRepository.dashboards());
                // Unlike the totals, a failed reply here sets ItemsSource to null and clears
                // earlier rows.
                dgProducts.ItemsSource = products?.code == Common.Common.CODE_SUCCESS ? products.data : null;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        public void loadLanguage()
        {
            // Replaces the three total captions and the three column headers with texts looked up
            // by key. Nothing in this class calls it.
            txtTotalProducts.Text = Common.Language.getInfo("title_products");
            txtTotalTransactions.Text = Common.Language.getInfo("general_transactions");
            txtTotalFolios.Text = Common.Language.getInfo("title_folios");
            txtCode.Header = Common.Language.getInfo("general_code");
            txtProduct.Header = Common.Language.getInfo("general_product");
            txtQuantityAvailable.Header = Common.Language.getInfo("general_quantity_available");
        }
    }
}
