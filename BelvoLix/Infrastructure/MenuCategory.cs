/*
 * A menu category that is itself the list of its menu items, with change notification for
 * IsSelected. It derives display flags from whether every item has an image and from the item
 * count. ItemsView uses those flags to build either a VerticalImagedItemsView or a stack of item
 * views from OrderView. ShowAllergensCommand opens the allergen modal for this category.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelvoLix.CustomViews;
using BelvoLix.Views;
using Xamarin.Forms;

namespace BelvoLix.Infrastructure
{
    public class MenuCategory : List<MenuItem>, INotifyPropertyChanged
    {
        public MenuCategory(Category category, List<MenuItem> items) : base(items)
        {
            Category = category;
            // The command pushes onto Shell.Current, so it only works once the Shell is running.
            ShowAllergensCommand = new Command(async () => await Shell.Current.Navigation.PushModalAsync(new AllergenViewModalPage(this)));
        }

        public Category Category { get; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        /// <summary>
        /// An empty category counts as having images on every item, because All is true when there
        /// are no elements.
        /// </summary>
        public bool AllItemsHaveImages => this.All(x => !string.IsNullOrWhiteSpace(x.ImageUrl));
        public bool AllItemsHaveImagesAndMoreThan10 => AllItemsHaveImages && Count > 10;
        public bool ShowCategoryImage => !string.IsNullOrWhiteSpace(Category?.ImageUrl);
        public ImageSource ImageSource => Category?.ImageSource;
        public Command ShowAllergensCommand { get; }

        public View ItemsView
        {
            get
            {
                // The imaged view is used only when every item has an image and there are at most
                // 10 items. Eight imaged items use it; eleven imaged items, or any item without an
                // image, use the stack.
                if (AllItemsHaveImages && !AllItemsHaveImagesAndMoreThan10)
                {
                    var imaged = new VerticalImagedItemsView();
                    ((CollectionView)imaged.Content).ItemsSource = this;
                    return imaged;
                }
                var layout = new StackLayout { Spacing = 0, Margin = new Thickness(7, 0, 9, 0) };
                // Each read of ItemsView builds a new view, and every item is rendered by
                // OrderView.CreateItemView.
                BindableLayout.SetItemTemplate(layout, new DataTemplate(OrderView.CreateItemView));
                BindableLayout.SetItemsSource(layout, this);
                return layout;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
