/*
 * End-to-end checks of checkout and of following a placed order. Each test runs a fresh server and
 * console phone and drives the phone with text commands. The order is then read back through the
 * server's operator endpoints, and status changes posted there must appear on the phone's status
 * page. Restarts check that a saved address and a placed order survive a new run on the same data
 * directory.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace BelvoLix.Tests
{
    // Completing the order: delivery address and street, pickup person data, payment type.
    public class CheckoutTests
    {
        [Fact]
        public void DeliveryAddressWithStreetSelectorIsCheckedAndKept()
        {
            using var server = new Server();
            // The phone is not in a using block, because Restart swaps in a new phone. The finally
            // block disposes whichever phone is current, and Restart has already disposed the old
            // one.
            var phone = new Phone(server);
            try
            {
                // The device location is set before the menu opens, and the address form then
                // starts from its postal code 1070 and its street.
                phone.Send("location 48.2012 16.3494 1070 Neubaugasse Wien");
                phone.OpenMenu("Lieferung");
                phone.Send("tap +");
                phone.Do("tap Warenkorb", "Jetzt bestellen");
                var shown = phone.Do("tap Daten bearbeiten", "Speichern (tap)");
                Assert.Contains("Postleitzahl: items 1070 | 1060 | 1080 | 1150, selected: 1070", shown);
                Assert.Contains("Straße: Neubaugasse", shown);
                phone.Send("pick Postleitzahl 1060");
                // Focusing the street opens the street selector page. Suggestions need three
                // letters: two letters give no tappable entry. Matching ignores case, so hauptSTR
                // finds Hauptstr.
                phone.Do("focus Straße", "== StreetSelectorPage");
                Assert.DoesNotContain("(tap)", phone.Do("type Straße ma", "Straße: ma"));
                Assert.Contains("[button] Mariahilfer Straße (tap)", phone.Do("type Straße mar", "Straße: mar"));
                phone.Do("type Straße hauptSTR", "[button] Hauptstr (tap)");
                Assert.Contains("Straße: Hauptstr", phone.Do("tap Hauptstr", "Speichern (tap)"));
                phone.Send("type Vorname Max");
                phone.Send("type Nachname Muster");
                phone.Send("type Telefon 0664 1234567");
                // Saving without a house number is refused with an alert, which the next command
                // answers.
                phone.Do("tap Speichern", "ALERT Fehler: Bitte geben Sie Ihre Hausnummer ein!");
                phone.Send("answer OK");
                phone.Send("type Hausnummer 7");
                shown = phone.Do("tap Speichern", "Jetzt bestellen");
                // 1060 Wien is the postal code picked above, and the delivery cost for it shows as
                // 2,50.
                foreach (var text in new[] { "Max Muster", "Hauptstr 7", "1060 Wien", "Lieferkosten", "€ 2,50" })
                    Assert.Contains(text, shown);

                // The new run uses the same data directory, so the saved address appears again
                // without editing.
                phone = phone.Restart();
                phone.OpenMenu("Lieferung");
                phone.Send("tap +");
                Assert.Contains("Hauptstr 7", phone.Do("tap Warenkorb", "Jetzt bestellen"));
            }
            finally
            {
                phone.Dispose();
            }
        }

        [Fact]
        public void PickupOrderAsksNoAddress()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.OpenMenu();
            phone.Send("tap +");
            var shown = phone.Do("tap Warenkorb", "Jetzt bestellen");
            Assert.Contains("Ihre Daten", shown);
            Assert.DoesNotContain("Lieferadresse", shown);
            // Ordering without personal data is refused, and the server's order list stays empty.
            phone.Do("tap Jetzt bestellen", "ALERT Fehler: Bitte geben Sie Ihren Vornamen ein!");
            phone.Send("answer OK");
            Assert.Empty(server.Get("/operator/orders").AsArray());
            phone.Do("tap Daten bearbeiten", "Speichern (tap)");
            phone.Send("type Vorname Eva");
            phone.Send("type Nachname Abhol");
            phone.Send("type Telefon 0650 7654321");
            Assert.Contains("Eva Abhol", phone.Do("tap Speichern", "Jetzt bestellen"));
            phone.Do("tap Zahlungsart wählen", "PayPal");
            phone.Do("tap Bankomatkarten", "Jetzt bestellen");
            phone.Do("tap Jetzt bestellen", "SCHLIESSEN (tap)");
            // Index 0 is the only order this server holds; its Order object carries the fields the
            // phone sent.
            var kept = server.Get("/operator/orders")[0];
            Assert.Equal((false, "Bankomatkarten", "Eva", "0650 7654321"), ((bool)kept["Order"]["IsDelivery"], (string)kept["Order"]["PaymentMethod"], (string)kept["Order"]["FirstName"], (string)kept["Order"]["Phone"]));
            // Status 4 ends a pickup order, which shows as Abgeholt. The text after the last tap
            // must also contain Abholbereit.
            server.Post($"/operator/orders/{kept["Id"]}/status?status=4");
            Assert.Contains("Abholbereit", phone.WaitFor("Abgeholt"));
        }
    }

    // Placing an order and following it: status steps, restart, online payment.
    public class OrderTests
    {
        [Fact]
        public void DeliveryOrderIsPushedAndFollowedThroughItsStatus()
        {
            using var server = new Server();
            // address: true gives the phone a saved delivery address in 1060, so no address form
            // is needed.
            var phone = new Phone(server, address: true);
            try
            {
                phone.OpenMenu("Lieferung");
                phone.Do("tap Pizza Margherita", "Hinzufügen (tap)");
                phone.Send("tap Schinken");
                phone.Do("tap Hinzufügen", "Mineralwasser");
                // With the menu shown again, + adds one Bruschetta.
                phone.Send("tap +");
                var shown = phone.Do("tap Warenkorb", "Jetzt bestellen");
                // € 18,70 adds up from the prices the other tests show: 8,50 for the pizza, 1,80
                // for Schinken, 5,90 for the Bruschetta and 2,50 for delivery to 1060.
                foreach (var text in new[] { "Max Muster", "Gumpendorfer Straße 5", "1060 Wien", "€ 18,70", "Trattoria Belvedere Neubau" })
                    Assert.Contains(text, shown);
                shown = phone.Do("tap Zahlungsart wählen", "Nach der Bestellung werden Sie zu PayPal weitergeleitet");
                Assert.Contains("Bitte halten Sie den entsprechenden Betrag für den Lieferanten bereit.", shown);
                Assert.Contains("Bankomatkarten", shown);
                phone.Send("tap Bar");
                // The payment row in the basket must now read Bar.
                phone.WaitForMatch(@"Zahlungsart\n *\d+ Bar\n");
                shown = phone.Do("tap Jetzt bestellen", "SCHLIESSEN (tap)");
                Assert.Contains("== OrderStatusPage", shown);
                Assert.Contains("Warten auf Empfang", shown);

                var kept = server.Get("/operator/orders")[0];
                var order = kept["Order"];
                var id = (string)kept["Id"];
                // The server copy holds what was chosen: a delivery paid in cash, the total and
                // address from the basket, the items in basket order, and the default size kept
                // among the pizza's selections.
                Assert.Equal((true, "Bar", 18.70m, "Gumpendorfer Straße", "5", "1060"), ((bool)order["IsDelivery"], (string)order["PaymentMethod"], (decimal)order["GrandTotal"], (string)order["Street"], (string)order["StreetNumber"], (string)order["PostalCode"]));
                Assert.Equal(new[] { "Pizza Margherita", "Bruschetta" }, order["Items"].AsArray().Select(x => (string)x["Name"]));
                Assert.Equal(new[] { "Normal (30 cm)", "Schinken" }, order["Items"][0]["Selections"].AsArray().Select(x => (string)x["Name"]));
                // The phone keeps its orders in orders.json in its data directory. The file must
                // name the order id and must not contain the text CONTRACT_PIN.
                var saved = File.ReadAllText(Path.Combine(phone.DataDir, "orders.json"));
                Assert.Contains(id, saved);
                Assert.DoesNotContain("CONTRACT_PIN", saved);

                // Each posted status becomes a text on the open status page: 1 is waiting for
                // confirmation, 2 with minutes is confirmed with that time, and 4 is delivered.
                server.Post($"/operator/orders/{id}/status?status=1");
                phone.WaitFor("Warten auf Bestätigung");
                server.Post($"/operator/orders/{id}/status?status=2&minutes=30");
                phone.WaitFor("Bestätigt (30 Minuten)");
                server.Post($"/operator/orders/{id}/status?status=4");
                phone.WaitFor("Geliefert");
                // The call button dials the merchant's number, which shows as a device line in the
                // output.
                phone.Do("tap Anrufen", "[device] dial +43 1 5234567");
                phone.Do("tap Kontakt", "== ContactPage");

                // After the restart, the home page lists the order, and tapping it opens the
                // status page with the last status.
                phone = phone.Restart();
                phone.WaitFor("== HomeView");
                Assert.Contains("Geliefert", phone.Do("tap Bestellung vom", "SCHLIESSEN (tap)"));
            }
            finally
            {
                phone.Dispose();
            }
        }

        [Fact]
        public void PayPalOpensThePaymentPageUntilTheServerMovesTheOrder()
        {
            using var server = new Server();
            using var phone = new Phone(server, address: true);
            phone.OpenMenu("Lieferung");
            phone.Send("tap +");
            phone.Do("tap Warenkorb", "Jetzt bestellen");
            phone.Do("tap Zahlungsart wählen", "PayPal");
            phone.Do("tap PayPal", "Jetzt bestellen");
            // Paying by PayPal opens a payment web page for the order number, which this test
            // expects to be 1001 on a fresh server.
            var shown = phone.Do("tap Jetzt bestellen", "/pay/1001");
            Assert.Contains("== PaymentWebViewModalPage", shown);
            Assert.Contains("[web] " + server.Url + "/pay/1001", shown);
            // Status 3 cancels the order. The phone then leaves the payment page, so the last page
            // header in the output is the status page.
            server.Post("/operator/orders/1001/status?status=3");
            shown = phone.WaitFor("Storniert");
            Assert.Contains("== OrderStatusPage", shown);
            Assert.DoesNotContain("PaymentWebViewModalPage", shown.Substring(shown.LastIndexOf("== ")));
        }
    }
}
