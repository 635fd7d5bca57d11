/*
 * Lists products for a view, with a text filter, a "found" counter and a bulk delete of checked
 * rows. refreshProducts fetches the whole list through ProductRepository and blocks on the task's
 * Result. It keeps that list in _products as the filter source, then resets FilterText, whose
 * setter runs ApplyFilter to fill the bound Products collection. Choosing an action above id 1, or
 * running DetailProductCommand while such an action is selected, deletes every product whose
 * IsChecked is true and reloads the list. import and export only reload the list.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using TR.Zenrenor.Weigh.Services;
using Language = TR.Zenrenor.Weigh.Common.Language;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System.Linq;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class ProductsViewModel : BaseViewModel , IManagerFileCatalogs
    {
        /// <summary>
        /// One entry of the action selector: id 1 is the prompt entry and does nothing, and any id
        /// above 1 deletes the checked products.
        /// </summary>
        public class Actions
        {
            public int id { get; set; }
            public string action { get; set; }

            public Actions()
            {

            }
        }
        
        public ICommand DetailProductCommand { get; set; }
        private string _filterText;
        public string _productsFound { get; set; }
        private string _txtTxtSeach = Language.getInfo("message_search_by_code_product");
        private string _txtTxtNew = Language.getInfo("general_new");
        /// <summary>
        /// Kept after loading because ApplyFilter reads its Result again to get the total count
        /// shown in ProductsFound.
        /// </summary>
        public Task<List<ProductList>> allProducts { get; set; }
        /// <summary>
        /// Full loaded list, never filtered or capped; it is the source for every filter pass and
        /// for finding the checked products to delete.
        /// </summary>
        public ObservableCollection<ProductList> _products { get; set; }
        private ObservableCollection<ProductList> _filteredProducts;
        public ObservableCollection<Actions> Action { get; set; }
        private Actions _selectedAction;
        public string TxtSeach
        {
            get { return _txtTxtSeach; }
            set
            {
                _txtTxtSeach = value;
                OnPropertyChanged("TxtSeach");
            }
        }
        public string TxtNew
        {
            get { return _txtTxtNew; }
            set
            {
                _txtTxtNew = value;
                OnPropertyChanged("TxtNew");
            }
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                _filterText = value;
                OnPropertyChanged("FilterText");
                // Runs on every assignment, even when the text is unchanged, so setting it to
                // empty in refreshProducts always rebuilds Products.
                ApplyFilter();
            }
        }

       
        public Actions SelectedAction
        {
            get => _selectedAction;
            set
            {
                _selectedAction = value;
                OnPropertyChanged("SelectedAction");
                // Assigning this property is what triggers a delete, so any assignment with an id
                // above 1 acts at once.
                SelectedActionDetail();
            }
        }
        public string ProductsFound
        {
            get => _productsFound;
            set
            {
                _productsFound = value;
                OnPropertyChanged("ProductsFound");
            }
        }
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
        public ObservableCollection<ProductList> Products
        {
            get => _filteredProducts;
            private set
            {
                _filteredProducts = value;
                OnPropertyChanged("Products");
            }
        }
        private IDialogAlert _dialogAlert;
        public ProductsViewModel()
        {

            // The id-1 entry is the prompt that SelectedActionDetail falls back to after a delete.
            Action = new ObservableCollection<Actions>() { new Actions() { id = 1, action = Language.getInfo("message_select_an_action") }, new Actions() {id = 2, action = Language.getInfo("general_delete")} };
            refreshProducts();
            DetailProductCommand = new RelayCommand(DetailProduct);
        }

        public void refreshProducts()
        {
            allProducts = GetProducts();
            // Result blocks the calling thread until the repository call and deserialization
            // finish.
            _products = new ObservableCollection<ProductList>(allProducts.Result.ToList());

            List<ProductList> filteredItems = _products.Where(i => i.vCode != null && i.vProductName != null).ToList();
            // Assigned through the field, so no change notification is raised here; the FilterText
            // assignment below replaces Products through its setter, which does notify.
            _filteredProducts = new ObservableCollection<ProductList>(filteredItems.Take(200));

            // ApplyFilter, run by the next line, recomputes this message from the Products
            // collection it builds.
            ProductsFound = MessageProductsFound(_filteredProducts.Count, allProducts.Result.Count());
            FilterText = string.Empty;
        }
        private void SelectedActionDetail()
        {
            try 
            {
                if (SelectedAction == null && _products == null)
                {
                    return;
                }

                if (SelectedAction.id > 1)
                {
                    // Takes checked rows from the full list, not only from the rows the current
                    // filter shows, so hidden checked rows are deleted too.
                    ProductRepository.delete(_products.Where(i => i.IsChecked == true).ToList());
                    refreshProducts();

                    if (SelectedAction != null)
                    {
                        // Resets the selector to the prompt; the setter calls this method again,
                        // but id 1 fails the id > 1 test, so nothing more is deleted.
                        this.SelectedAction = Action.Where(t => t.id == 1).First();
                    }
                }

            } catch(Exception ex)
            {
                string err = ex.Message;
            }
        }
        private void DetailProduct()
        {
            try
            {
                // Same delete as SelectedActionDetail, but the selector is not reset afterwards.
                if (SelectedAction.id > 1)
                {
                    ProductRepository.delete(_products.Where(i => i.IsChecked == true).ToList());
                    
                    refreshProducts();
                }

            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
        }
        static async Task<List<ProductList>> GetProducts()
        {
            var response = await ProductRepository.products(1,1);

            dynamic? data = JsonConvert.DeserializeObject<ResponseDataGeneric<List<ProductList>>>(response);

            // A null deserialization result, or a code other than CODE_SUCCESS, yields an empty
            // list instead of an error.
            if (data?.code == Common.Common.CODE_SUCCESS)
            {
                return data.data;    
            }
            return new List<ProductList>();
        }
        private void ApplyFilter()
        {
            try
            {
                if (_products == null)
                {
                    return;
                }

                // An empty filter shows the first 200 loaded products; a non-empty filter shows
                // every match with no cap.
                if (string.IsNullOrEmpty(_filterText))
                {
                    Products = new ObservableCollection<ProductList>(_products.Take(200));
                }
                else
                {
                    // Contains is an ordinal, case-sensitive substring test on code or name:
                    // filter "AB" matches code "XAB1" but not "xab1". Rows with a null code or
                    // name are skipped.
                    List<ProductList> filteredItems = _products.Where(i => i.vCode != null && i.vProductName != null).ToList().Where(i => i.vCode.Contains(_filterText) || i.vProductName.Contains(_filterText)).ToList();
                    Products = new ObservableCollection<ProductList>(filteredItems);
                }

                // For example, 350 loaded products and an empty filter give the counts 200 and
                // 350.
                ProductsFound = MessageProductsFound(Products.Count, allProducts.Result.Count());

            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
        }

        private string MessageProductsFound(int productsFound, int products)
        {
            // Joins, with single spaces, the localized "showing" text, the shown count, the
            // localized "of" text and the total.
            return Language.getInfo("message_showing") + " " + productsFound.ToString() + " " + Language.getInfo("message_of") + " " + products.ToString();
        }

        /// <summary>
        /// pathFile is not used; the method only reloads the products.
        /// </summary>
        public void import(string pathFile)
        {
            refreshProducts();
        }

        public void export(string pathFile)
        {
            refreshProducts();
        }

        private void ShowAlert(string message)
        {
            _dialogAlert.showSimpleDialogAlert(message);
        }

    }

    
}
