/*
 * Models one menu item while it is being configured and then held in the cart. The constructor
 * loads the item's choice groups and wraps each non-empty one in a ShoppingCartChoiceGroup of
 * ShoppingCartChoiceItem entries. It also wires commands that add the item to CurrentState.Cart,
 * change its quantity or remove it, and edit its note. Selections live in the IsSelected flags of
 * the choice items. SelectedItems, SinglePrice and TotalPrice are recomputed from those flags on
 * every read, so any change to the flags must be followed by raising PropertyChanged for those
 * derived names.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelvoLix.MaterialDesign;
using BelvoLix.Services;
using BelvoLix.Views;
using Xamarin.Forms;

namespace BelvoLix.Infrastructure
{
    public class ShoppingCartItem : INotifyPropertyChanged
    {
        public ShoppingCartItem(MenuItem item)
        {
            Item = item;
            // A null choiceIds list is treated as empty, so an item without choices skips the data
            // service call entirely.
            var ids = item.choiceIds ?? new List<string>();
            // Result waits synchronously for the service task, so the constructor blocks until the
            // groups arrive.
            var groups = ids.Any() ? DependencyService.Get<IDataService>().GetChoiceGroups(x => ids.Contains(x.id)).Result : new List<ChoiceGroup>();
            // Groups whose items list is null or empty are dropped here, so
            // ShoppingCartChoiceGroup always has an Items[0] to preselect in a single-selection
            // group.
            Items = groups.Where(x => x.items != null && x.items.Any()).Select(x => new ShoppingCartChoiceGroup(x)).ToList();

            ChoiceItemCommand = new Command<ShoppingCartChoiceItem>(OnChoiceItem);
            AddToCartCommand = new Command(async () => { CurrentState.Cart.Add(this); await Shell.Current.Navigation.PopModalAsync(); });
            IncreaseItemCommand = new Command(() => { Quantity++; CurrentState.Cart.Refresh(); });
            // At quantity 1, decreasing removes the item from the cart instead of reaching zero;
            // at quantity 3 it goes to 2 and the cart is refreshed.
            DecreaseItemCommand = new Command(() => { if (Quantity > 1) { Quantity--; CurrentState.Cart.Refresh(); } else CurrentState.Cart.Remove(this); });
            DeleteItemCommand = new Command(() => CurrentState.Cart.Remove(this));
            ChangeNoteCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new ItemNotePage(this)));
            SaveNoteCommand = new Command(async () => await Shell.Current.Navigation.PopAsync());
            DeleteNoteCommand = new Command(async () => { Note = ""; await Shell.Current.Navigation.PopAsync(); });
        }

        public MenuItem Item { get; }
        public string Name => Item.Name;
        public List<ShoppingCartChoiceGroup> Items { get; }
        public bool HasItems => Items.Any();

        private int _quantity = 1;
        public int Quantity
        {
            get => _quantity;
            // There is no equality check, so every assignment raises change events for Quantity
            // and for both totals, which depend on it.
            set { _quantity = value; OnPropertyChanged(nameof(Quantity)); OnPropertyChanged(nameof(TotalPrice)); OnPropertyChanged(nameof(FormattedTotalPrice)); }
        }

        private string _note;
        public string Note
        {
            get => _note;
            set { _note = value; OnPropertyChanged(nameof(Note)); }
        }

        public string NoteTitle => $"Anmerkung zu {Name}";

        /// <summary>
        /// Builds a fresh list on every read, with one entry per selected choice across all groups;
        /// each entry has quantity 1, and IsOption is set for single-selection groups.
        /// </summary>
        public List<ShoppingCartItemSelection> SelectedItems => Items.SelectMany(g => g.Items.Where(x => x.IsSelected).Select(x => new ShoppingCartItemSelection
        {
            Quantity = 1,
            ChoiceGroupId = g.Group.id,
            ChoiceItemId = x.Choice.id,
            Name = x.Name,
            Price = x.Choice.price,
            IsOption = g.Group.singleSelection
        })).ToList();

        public bool HasSelection => SelectedItems.Any();
        /// <summary>
        /// Base price plus the TotalPrice of every selection; with no selections it equals
        /// Item.price.
        /// </summary>
        public decimal SinglePrice => Item.price + SelectedItems.Sum(x => x.TotalPrice);
        /// <summary>
        /// For example, a quantity of 3 and a single price of 9.00 give 27.00.
        /// </summary>
        public decimal TotalPrice => Quantity * SinglePrice;
        public string FormattedTotalPrice => MenuItem.FormatPrice(TotalPrice);

        public Command<ShoppingCartChoiceItem> ChoiceItemCommand { get; }
        public Command AddToCartCommand { get; }
        public Command IncreaseItemCommand { get; }
        public Command DecreaseItemCommand { get; }
        public Command DeleteItemCommand { get; }
        public Command ChangeNoteCommand { get; }
        public Command SaveNoteCommand { get; }
        public Command DeleteNoteCommand { get; }

        // single-choice groups keep exactly one selected item, multi-choice groups toggle
        private void OnChoiceItem(ShoppingCartChoiceItem choice)
        {
            // A choice that belongs to none of this item's groups is not found, and the call does
            // nothing.
            var group = Items.FirstOrDefault(g => g.Items.Contains(choice));
            if (group == null)
                return;
            if (group.Group.singleSelection)
                group.Items.ForEach(x => x.IsSelected = x == choice);
            else
                choice.IsSelected = !choice.IsSelected;
            // These properties are computed and have no setters, so bindings refresh only when
            // their names are raised here by hand.
            foreach (var name in new[] { nameof(SelectedItems), nameof(HasSelection), nameof(SinglePrice), nameof(TotalPrice), nameof(FormattedTotalPrice) })
                OnPropertyChanged(name);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class ShoppingCartChoiceGroup
    {
        /// <summary>
        /// Precondition: items must not be null. A single-selection group also needs at least one
        /// item, because its first choice starts selected; ShoppingCartItem guarantees this by
        /// filtering out empty groups.
        /// </summary>
        public ShoppingCartChoiceGroup(ChoiceGroup group)
        {
            Group = group;
            Items = group.items.Select(x => new ShoppingCartChoiceItem(x, group.singleSelection)).ToList();
            if (group.singleSelection)
                Items[0].IsSelected = true;
        }

        public ChoiceGroup Group { get; }
        public string Name => Group.name;
        public string Info => Group.info;
        public List<ShoppingCartChoiceItem> Items { get; }
    }

    public class ShoppingCartChoiceItem : INotifyPropertyChanged
    {
        public ShoppingCartChoiceItem(ChoiceItem choice, bool singleSelection)
        {
            Choice = choice;
            SingleSelection = singleSelection;
        }

        public ChoiceItem Choice { get; }
        public bool SingleSelection { get; }
        public string Name => Choice.name;
        /// <summary>
        /// A choice priced at zero or less shows no surcharge text; a price of 1.50 shows a plus
        /// sign followed by the formatted price.
        /// </summary>
        public string FormattedPrice => Choice.price > 0 ? "+ " + MenuItem.FormatPrice(Choice.price) : "";
        public double Opacity => 1;
        public bool InputTransparent => false;
        public TextDecorations TextDecoration => TextDecorations.None;

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // CheckIcon and RadioIcon derive from IsSelected, so they are raised alongside it,
                // even when the value is unchanged.
                foreach (var name in new[] { nameof(IsSelected), nameof(CheckIcon), nameof(RadioIcon) })
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        public string CheckIcon => IsSelected ? Icons.CheckBox : Icons.CheckBoxOutlineBlank;
        public string RadioIcon => IsSelected ? Icons.RadioButtonChecked : Icons.RadioButtonUnchecked;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
