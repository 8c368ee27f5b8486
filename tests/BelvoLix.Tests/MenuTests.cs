/*
 * Checks the order tab on fresh servers: the menu's categories, items and labels, the order-type
 * page, search, and a category's allergen page.
 */
using Xunit;

namespace BelvoLix.Tests
{
    // The order tab: the menu, the order type, search and allergens.
    public class MenuTests
    {
        [Fact]
        public void MenuListsCategoriesAndItemsThenAsksOrderType()
        {
            // With justPickup set, choosing Lieferung below still leaves Abholung as the order
            // type in the basket.
            using var server = new Server(d => d["app"]["configuration"]["justPickup"] = true);
            using var phone = new Phone(server);
            phone.WaitFor("== HomeView");
            var shown = phone.Do("tab Bestellen", "Mineralwasser 0,5 l");
            Assert.Contains("== LoadingPage (modal)", shown);
            // Only the last rendering of the order view is checked, which comes after the loading
            // page.
            shown = shown.Substring(shown.LastIndexOf("== OrderView"));
            foreach (var text in new[] { "Vorspeisen (tap)", "Pasta al forno (tap)", "Zum Start", "Im Ofen überbacken", "Geröstetes Brot", "vegetarisch", "sehr scharf", "beliebt", "€ 12,90" })
                Assert.Contains(text, shown);
            phone.Do("tap Pizza Margherita", "== ItemSelectionPage (modal)");
            phone.Do("back", "== OrderView");
            // The order-type page comes up after returning from the item page.
            phone.WaitFor("== OrderTypeSelectorModalPage (modal)");
            Assert.DoesNotContain("(modal)", phone.Do("tap Lieferung", "Mineralwasser"));
            phone.Send("tap Warenkorb");
            phone.WaitForMatch(@"Bestellart\n *\d+ Abholung\n");
        }

        [Fact]
        public void SearchFromThreeLetters()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.OpenMenu();
            phone.Do("tap Suche", "Suche: (focused)");
            // Four letters filter the menu down to Bruschetta, while two letters show the full
            // menu again.
            phone.Send("type SearchBar knob");
            var shown = phone.WaitForMatch(@" 0\n *\d+ Bruschetta \|[\s\S]*€ 9,20");
            Assert.DoesNotContain("Pizza Margherita", shown.Substring(shown.LastIndexOf("== OrderView")));
            phone.Send("type SearchBar kn");
            phone.WaitForMatch(@"Zum Start[\s\S]*Pizza Margherita[\s\S]*Mineralwasser");
        }

        [Fact]
        public void AllergensOfACategory()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.OpenMenu();
            var shown = phone.Do("tap Allergene", "SCHLIESSEN (tap)");
            foreach (var text in new[] { "== AllergenViewModalPage (modal)", "Vorspeisen", "Insalata Caprese", "Legende", "Glutenhaltiges Getreide", "Weichtiere" })
                Assert.Contains(text, shown);
            // Only the tapped category's allergens are listed, so no pizza appears.
            Assert.DoesNotContain("Pizza", shown);
            phone.Do("tap SCHLIESSEN", "== OrderView");
        }
    }
}
