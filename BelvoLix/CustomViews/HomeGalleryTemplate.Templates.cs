/*
 * Declares the template loader classes of HomeGalleryTemplate. Each loader holds the root control
 * and the parent values. The banner, special and extra loaders do not build views of their own:
 * each one passes its root and parent values to a new ItemTemplate and returns what that produces.
 */
namespace BelvoLix.CustomViews
{
    public partial class HomeGalleryTemplate
    {
        private sealed partial class ItemTemplate
        {
            internal HomeGalleryTemplate root;
            internal object[] parentValues;
        }

        private sealed class BannerTemplate
        {
            internal HomeGalleryTemplate root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // A new ItemTemplate is made on every load. Any change to ItemTemplate's layout
                // therefore also changes banner, special and extra items.
                return new ItemTemplate { root = root, parentValues = parentValues }.LoadDataTemplate();
            }
        }

        private sealed class SpecialItemTemplate
        {
            internal HomeGalleryTemplate root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return new ItemTemplate { root = root, parentValues = parentValues }.LoadDataTemplate();
            }
        }

        private sealed class ExtraItemTemplate
        {
            internal HomeGalleryTemplate root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return new ItemTemplate { root = root, parentValues = parentValues }.LoadDataTemplate();
            }
        }
    }
}
