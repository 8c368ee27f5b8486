/*
 * Connects the choice-group template to a selector that picks a row template for each item.
 */
using BelvoLix.Infrastructure;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class ItemSelectionPage
    {
        // the group template looks up "choiceItemDataTemplateSelector" when it builds a group
        public DataTemplate ChoiceGroupTemplate
        {
            get
            {
                // Each read stores a new selector, with newly built check, radio and plain
                // templates, over any earlier one under this key.
                Resources["choiceItemDataTemplateSelector"] = new ChoiceItemTemplateSelector
                {
                    CheckTemplate = CreateChoiceItemTemplate(),
                    RadioTemplate = new DataTemplate(new RadioItemTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate),
                    PlainTemplate = CreateItemTemplate()
                };
                // The group lambda reads the selector resource only when it runs later. Storing
                // the resource before returning keeps it available then.
                return CreateChoiceGroupTemplate();
            }
        }

        private sealed partial class RadioItemTemplate
        {
            internal ItemSelectionPage root;
            internal object[] parentValues;
        }

        private sealed class ChoiceItemTemplateSelector : DataTemplateSelector
        {
            public DataTemplate CheckTemplate { get; set; }
            public DataTemplate RadioTemplate { get; set; }
            public DataTemplate PlainTemplate { get; set; }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                var choice = item as ShoppingCartChoiceItem;
                if (choice == null)
                {
                    return PlainTemplate;
                }
                // SingleSelection true gives RadioTemplate and false gives CheckTemplate. A null
                // item or a non-choice item falls to PlainTemplate above.
                return choice.SingleSelection ? RadioTemplate : CheckTemplate;
            }
        }
    }
}
