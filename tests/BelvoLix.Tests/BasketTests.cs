/*
 * Drives the console phone through the item page and the basket, and checks the prices and option
 * marks shown after each tap: choosing a size and toppings, adding a plain item by count, writing
 * a note, and changing or removing basket lines.
 */
using Xunit;

namespace BelvoLix.Tests
{
    // Choosing items with their options and a note, and keeping the basket.
    public class BasketTests
    {
        /// <summary>
        /// These are the prefixes the output puts before an option label, told apart here only by
        /// how the tests use them: on or off for the sizes and for the toppings. Delete is the
        /// label of the button that removes a basket line.
        /// </summary>
        const string RadioOn = "\uE837 | ", RadioOff = "\uE836 | ", CheckOn = "\uE834 | ", CheckOff = "\uE835 | ", Delete = "\uE872";

        [Fact]
        public void ItemWithChoicesGoesIntoTheBasketAsOneLine()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.OpenMenu("Lieferung");
            Assert.Contains(RadioOn + "Normal (30 cm)", phone.Do("tap Pizza Margherita", "€ 8,50"));
            // The prices follow the choices. The normal size is 8,50 and the larger size 14,50.
            // Extra Käse brings it to 16,00 and Schinken to 17,80. Unticking Extra Käse gives
            // 16,30, which is 17,80 − 1,50.
            var shown = phone.Do("tap Familie", "€ 14,50");
            Assert.Contains(RadioOff + "Normal (30 cm)", shown);
            Assert.Contains(RadioOn + "Familie (40 cm)", shown);
            Assert.Contains(CheckOn + "Extra Käse", phone.Do("tap Extra Käse", "€ 16,00"));
            phone.Do("tap Schinken", "€ 17,80");
            shown = phone.Do("tap Extra Käse", "€ 16,30");
            Assert.Contains(CheckOff + "Extra Käse", shown);
            Assert.Contains(CheckOn + "Schinken", shown);
            phone.Do("tap Hinzufügen", "Mineralwasser");
            shown = phone.Do("tap Warenkorb", "Jetzt bestellen");
            foreach (var text in new[] { "Pizza Margherita", "Familie (40 cm)", "mit Schinken", "€ 16,30", "Lieferung" })
                Assert.Contains(text, shown);
            Assert.DoesNotContain("Pizza Margherita", phone.Do("tap Löschen", "Jetzt bestellen"));
        }

        [Fact]
        public void PlainItemNoteAndQuantities()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.OpenMenu();
            phone.Send("tap +");
            // These commands are sent without waiting for a page, so the pattern waits until the
            // count under the basket button reads 1, and then 2.
            phone.WaitForMatch(@"Warenkorb \(tap\)\n *\d+ 1\n");
            phone.Send("tap Bruschetta");
            phone.WaitForMatch(@"Warenkorb \(tap\)\n *\d+ 2\n");
            Assert.Contains("€ 11,80", phone.Do("tap Warenkorb", "Jetzt bestellen"));
            phone.Do("tap Anmerkung hinzufügen", "Anmerkung löschen");
            phone.Send("type editor ohne Knoblauch");
            Assert.Contains("ohne Knoblauch", phone.Do("tap Speichern", "Jetzt bestellen"));
            // Prices are per piece: two pieces at 11,80 make 5,90 each, so a third piece gives
            // 17,70.
            Assert.Contains("€ 17,70", phone.Do("tap +", "Jetzt bestellen"));
            Assert.Contains("Ihre Anmerkung: ohne Knoblauch", phone.Do("tap Anmerkung hinzufügen", "Anmerkung löschen"));
            Assert.DoesNotContain("ohne Knoblauch", phone.Do("tap Anmerkung löschen", "Jetzt bestellen"));
            phone.Send("tap -");
            // The first minus is not awaited. This wait looks after the second echo of the same
            // command, when one piece at 5,90 is left and the delete button is shown.
            var shown = phone.Do("tap -", "Jetzt bestellen");
            Assert.Contains("€ 5,90", shown);
            Assert.Contains("[button] " + Delete + " (tap)", shown);
            shown = phone.Do("tap " + Delete, "Jetzt bestellen");
            Assert.DoesNotContain("Bruschetta", shown);
            Assert.Contains("€ 0,00", shown);
        }
    }
}
