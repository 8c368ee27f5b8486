/*
 * Backs the ordering screen: it loads menu categories with their items from the data service, runs
 * an item search that fills FilteredItems, and controls a spin-to-win page. The constructor
 * resolves the data service, builds the search and spin commands, and registers the spin page
 * once, so the command only has to show it later. Search state flows through IsSearching,
 * HasSearchTerm and FilteredItems. Categories are built on first access and cached, and
 * CategoriesAsync lets callers get them off the UI thread.
 */
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using BelvoLix.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class OrderViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the DependencyService in the constructor and used by both commands; the
        /// Categories getter resolves its own instance instead of reading this property.
        /// </summary>
        public IDataService Service { get; set; }

        public OrderViewModel()
        {

            Service = DependencyService.Get<BelvoLix.Services.IDataService>();
            SearchBoxVisibility = SearchBoxVisibility.Hidden;

            ShowSearchBarCommand = new Command(() =>
                {
                    SearchBoxVisibility = SearchBoxVisibility.Expanded;
                });

            // Terms that are blank or shorter than three characters reset the search flags and
            // empty the list without querying, so "ab" shows nothing. Longer terms query items
            // matching HasSearchTerm and keep at most the first ten.
            SearchCommand = new Command<string>(async (string text) =>
            {
                if(string.IsNullOrWhiteSpace(text) || text.Length < 3)
                {
                    OnClearSearchTerm();
                    FilteredItems = new List<Infrastructure.MenuItem>();
                    return;
                }

                IsSearching = true;
                HasSearchTerm = true;
                var members = await Service.GetItemsAsnyc(x => x.HasSearchTerm(text));
                FilteredItems = members.Take(10).ToList();
            });


            {
                // Built once here, so the query carries the device id present when this view model
                // is created; the same string registers the page and later shows it.
                var spinUrl = $"https://reseller.shop.example/spin2win/YOUR_STORE_ID?deviceId={BelvoLix.Infrastructure.GlobalSettings.DEVICE_ID}";
                DependencyService.Get<ISpinService>().InitSpinPage(new SpinPage(spinUrl));
                ShowSpin2WinCommand = new Command(async ()=>
                {
                    try
                    {
                        // An existing, unexpired win ends the command without showing the page; an
                        // expired one is cleared and the flow continues. Any exception while
                        // reading the entry is ignored and treated like having no entry.
                        if(AppDataFactory.Current.winEntry != null && AppDataFactory.Current.winEntry.SpinWin != null)
                        {
                            if(AppDataFactory.Current.winEntry.ValidThru.ToLocalTime() < DateTime.Now)
                            {
                                AppDataFactory.Current.winEntry = null;
                            }else
                            {
                                return;
                            }
                        }
                    }
                    catch
                    {

                    }

                    AppDataFactory.TryCheckCount = 0;
                    AppDataFactory.CheckSpinWin();


                    // When no order type has been chosen yet, Delivery is set; an existing choice
                    // is kept.
                    if(Service.GetCurrentOrderType() == OrderType.NotSet)
                    {
                        Service.SetOrderType(OrderType.Delivery);
                    }

                    try
                    {
                        // Any failure to hide the loading page is ignored so the spin page is
                        // still shown.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch
                    {

                    }
                    DependencyService.Get<ISpinService>().ShowSpinPage(spinUrl);
                });
            }
        }

        /// <summary>
        /// Resets both search flags but leaves FilteredItems alone; SearchCommand empties the list
        /// itself after calling this.
        /// </summary>
        public void OnClearSearchTerm()
        {
            IsSearching = false;
            HasSearchTerm = false;
        }


        private List<Infrastructure.MenuItem> _filteredItems;
        public List<Infrastructure.MenuItem> FilteredItems
        {
            get { return _filteredItems; }
            set
            {
                _filteredItems = value;
                OnPropertyChanged("FilteredItems");
            }
        }

        private bool _isSpin2WinVisible;
        public bool IsSpin2WinVisible
        {
            get { return _isSpin2WinVisible; }
            set
            {
                _isSpin2WinVisible = value;
                OnPropertyChanged("IsSpin2WinVisible");
            }
        }

        private bool _isSpinResultVisible;
        /// <summary>
        /// Setting this to true also sets IsSpin2WinVisible to false, raising that notification
        /// first; setting it to false leaves IsSpin2WinVisible as it is.
        /// </summary>
        public bool IsSpinResultVisible
        {
            get { return _isSpinResultVisible; }
            set
            {
                _isSpinResultVisible = value;
                if (_isSpinResultVisible)
                {
                    IsSpin2WinVisible = false;
                }
                OnPropertyChanged("IsSpinResultVisible");
            }
        }

        private string _spinResult;
        public string SpinResult
        {
            get { return _spinResult; }
            set
            {
                _spinResult = value;
                OnPropertyChanged("SpinResult");
            }
        }


        private bool _isSearching;
        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }


        private bool _hasSearchTerm;
        public bool HasSearchTerm
        {
            get { return _hasSearchTerm; }
            set
            {
                _hasSearchTerm = value;
                OnPropertyChanged("HasSearchTerm");
            }
        }


        List<MenuCategory> _categories;
        /// <summary>
        /// Built on first read and cached, so later reads return the same list for this view
        /// model's lifetime; the getter blocks on the service tasks with Result. Sub-categories
        /// with items follow their parent, flattening one level: a category with items and two
        /// filled sub-categories yields three entries, parent first. A category without items is
        /// skipped, but its sub-categories still appear.
        /// </summary>
        public List<MenuCategory> Categories
        {
            get
            {
                if (_categories != null) return _categories;
                var service = DependencyService.Get<IDataService>();
                var categories = service.GetCategoriesAsync(x => true).Result;
                var lst = new List<MenuCategory>();
                categories.ForEach((cat) =>
                {
                    var menuItems = service.GetItemsAsnyc(x => x.catId == cat.id).Result;
                    if(menuItems.Any())
                    {
                        try
                        {
                            var categoryItem = new MenuCategory(cat, menuItems);
                            try
                            {

                                // Items with blank info get a default text only when every item
                                // has an image but AllItemsHaveImagesAndMoreThan10 is false. An
                                // exception here is ignored and the category is still added; one
                                // from the MenuCategory constructor drops just that category.
                                if (categoryItem.AllItemsHaveImages && !categoryItem.AllItemsHaveImagesAndMoreThan10)
                                {
                                    categoryItem.FindAll(a => string.IsNullOrWhiteSpace(a.info)).ForEach(a =>
                                    {
                                        a.info = "jetzt bestellen";
                                    });
                                }
                            }
                            catch
                            {
                            }

                            lst.Add(categoryItem);
                        }
                        catch
                        {
                        }
                    }
                    if (cat.subCategories != null && cat.subCategories.Any())
                    {
                        // Sub-categories skip the image rule, and their own sub-categories are not
                        // visited.
                        cat.subCategories.ForEach((subcat) =>
                        {
                            var subCategoryItems = service.GetItemsAsnyc(x => x.catId == subcat.id).Result;
                            if (subCategoryItems.Any())
                            {
                                lst.Add(new MenuCategory(subcat, subCategoryItems));
                            }
                        });
                    }
                });

                _categories = lst;
                return _categories;
            }
        }

        public Task<List<MenuCategory>> CategoriesAsync
        {
            get
            {
                // Runs the blocking Categories getter on a thread-pool thread so a UI-thread
                // caller can await it; each read starts a new task, but after the first build it
                // only returns the cached list.
                return Task.Run(() =>
                {
                    return Categories;
                });
            }
        } 

        public Command ShowSpin2WinCommand { get; }



        public Command ShowSearchBarCommand { get; }

        public Command<string> SearchCommand { get; }


        private SearchBoxVisibility _searchBoxVisibility;
        public SearchBoxVisibility SearchBoxVisibility
        {
            get { return _searchBoxVisibility; }
            set
            {
                _searchBoxVisibility = value;
                OnPropertyChanged("SearchBoxVisibility");
            }
        }


        public void Refresh()
        {
            
        }


        public void OnAppearing()
        {
            IsBusy = true;
        }
         
    }
}
