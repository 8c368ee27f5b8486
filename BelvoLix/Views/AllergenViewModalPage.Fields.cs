/*
 * Holds the page's named controls and two small template holders whose LoadDataTemplate builds one
 * item view from a template made by the owning page. Each holder needs root set before its
 * DataTemplate first creates content.
 */
using BelvoLix.Renderers;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class AllergenViewModalPage
    {
        private Label lblTitle;
        private Label lblSubTitle;
        private PancakeView btnClose;

        private sealed class AllergenItemTemplate
        {
            internal AllergenViewModalPage root;

            internal object LoadDataTemplate()
            {
                // Runs each time the repeater needs an item view. The page creates a new template
                // on every call and returns only its content.
                return root.CreateAllergenItemTemplate().CreateContent();
            }
        }

        private sealed class InfoItemTemplate
        {
            internal AllergenViewModalPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateAllergenTemplate().CreateContent();
            }
        }
    }
}
