/*
 * A StackLayout that rebuilds all of its children whenever ItemsSource or ItemTemplate changes, or
 * whenever an observable source raises CollectionChanged. For each item it creates a view from the
 * template, or from the template a DataTemplateSelector picks for that item, and sets the item as
 * the view's BindingContext. ItemsFinishedLoading is raised after each complete rebuild.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public class Repeater : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null, propertyChanged: (b, o, n) => ((Repeater)b).Populate());

        public event EventHandler ItemsFinishedLoading;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (Repeater)bindable;
            // Unsubscribing from the old collection stops a source that has been replaced from
            // still triggering rebuilds here.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += repeater.OnCollectionChanged;
            repeater.Populate();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change, even a single add, rebuilds the whole list instead of updating
            // one child.
            Populate();
        }

        void Populate()
        {
            Children.Clear();
            // Children are cleared before this check, so a null source or template leaves the
            // layout empty and raises no ItemsFinishedLoading.
            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                // The cast needs the template content to be a View. A template whose content is a
                // ViewCell or another non-View type throws here.
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
            ItemsFinishedLoading?.Invoke(this, EventArgs.Empty);
        }
    }
}
