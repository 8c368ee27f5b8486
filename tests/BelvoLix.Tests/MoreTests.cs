/*
 * Checks the home page, the more menu and the update prompt. Some tests edit the merchant data
 * first, to close the shop or to pick the clean home template.
 */
using System;
using Xunit;

namespace BelvoLix.Tests
{
    // The home page, the "more" menu (contact, imprint, privacy, reservation) and the new-version prompt.
    public class MoreTests
    {
        [Fact]
        public void HomeShowsMerchantStatusAndBannersAndOpensMenu()
        {
            // Ordering times from 00:00 to 00:00 make the home page show the shop as closed, with
            // those times in brackets.
            using var server = new Server(d => d["app"]["configuration"]["company"]["todaysOrderingTimes"] = "von 00:00 bis 00:00 Uhr");
            using var phone = new Phone(server);
            var shown = phone.WaitFor("Gratis Lieferung in 1070");
            foreach (var text in new[] { "Trattoria Belvedere", "Neubaugasse 12, 1070 Wien", "Derzeit geschlossen", "(von 00:00 bis 00:00 Uhr)", "Pizza aus dem Holzofen", "Unsere Empfehlungen", "Lasagne al forno" })
                Assert.Contains(text, shown);
            phone.Do("tap zum Menü", "== OrderView");
        }

        [Fact]
        public void ContactImprintAndPrivacyFromTheMoreMenuOfACleanHome()
        {
            // The clean template shows no recommendations.
            using var server = new Server(d => d["app"]["homeTemplate"] = "Clean");
            using var phone = new Phone(server);
            phone.WaitFor("Neubaugasse 12, 1070 Wien");
            // Taps the button printed without a label, which opens the more menu listing
            // Datenschutz.
            phone.Do("tap [button] (tap)", "Datenschutz (tap)");
            Assert.DoesNotContain("Unsere Empfehlungen", phone.Output);
            var shown = phone.Do("tap Kontakt", "SCHLIESSEN (tap)");
            // The contact page shows a map pin at the merchant's coordinates, the company data,
            // the payment types and the opening times.
            foreach (var text in new[] { "[map] pin Trattoria Belvedere 48.2012,16.3494", "Belvedere Gastronomie GmbH", "Neubaugasse 12", "1070 Wien", "015234567", "office@belvedere.example", "ATU12345678", "Bar,Bankomatkarten,PayPal", "Montag bis Sonntag: 00:00 - 23:59 Uhr", "Heute: von 00:00 bis 23:59 Uhr" })
                Assert.Contains(text, shown);
            // Each contact button hands off to the device, which shows as a [device] line.
            phone.Do("tap Anrufen", "[device] dial 015234567");
            phone.Do("tap E-Mail", "[device] mail to office@belvedere.example");
            phone.Do("tap Navigation", "[device] map 48.2012,16.3494");
            phone.Do("tap SCHLIESSEN", "== MenuPage");
            Assert.Contains("/impressum/", phone.Do("tap Impressum", "SCHLIESSEN (tap)"));
            phone.Do("tap SCHLIESSEN", "== MenuPage");
            Assert.Contains("/agb/", phone.Do("tap Datenschutz", "SCHLIESSEN (tap)"));
            phone.Do("tap SCHLIESSEN", "== MenuPage");
        }

        [Fact]
        public void ReservationIsCheckedAndSent()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.WaitFor("Neubaugasse 12, 1070 Wien");
            phone.Do("tap [button] (tap)", "Datenschutz (tap)");
            // Fill is used twice: before the request is sent, and again after the server is
            // stopped.
            void Fill()
            {
                phone.Do("tap Tisch reservieren", "Anfrage senden (tap)");
                phone.Send("type Vorname Max");
                phone.Send("type Nachname Muster");
                phone.Send("type E-Mail max@example.at");
            }
            Fill();
            // A missing phone number is refused before anything is sent.
            phone.Do("tap Anfrage senden", "ALERT Fehler: Bitte geben Sie Ihre Telefonnummer ein!");
            phone.Send("answer OK");
            phone.Send("type Telefon 0664 1234567");
            phone.Send("pick Personen 4");
            phone.Send("type Anmerkung Fensterplatz");
            phone.Do("tap Anfrage senden", "Ihre Anfrage wurde erfolgreich gesendet");
            var sent = server.Get("/operator/reservations")[0];
            Assert.Equal(("Max", "Muster", "0664 1234567", 4, "Fensterplatz"), ((string)sent["FirstName"], (string)sent["LastName"], (string)sent["Phone"], (int)sent["PersonCount"], (string)sent["Note"]));
            // The request keeps the default date, tomorrow, with the time 18 00.
            Assert.Equal(DateTime.Today.AddDays(1).ToString("dd.MM.yyyy") + " 18 00", (string)sent["Date"]);

            phone.Do("tap Zurück", "== MenuPage");
            // With the server stopped, sending fails and the phone shows an error alert. The using
            // block then disposes the server again, which Server allows.
            server.Dispose();
            Fill();
            phone.Send("type Telefon 0664 1234567");
            phone.Do("tap Anfrage senden", "ALERT Fehler: Während des Sendens Ihrer Reservierungsanfrage");
        }

        [Fact]
        public void NewVersionPrompt()
        {
            using var server = new Server();
            // A store version of 99.0 makes the app show the update prompt at start.
            var phone = new Phone(server, storeVersion: "99.0");
            try
            {
                phone.WaitFor("== NewUpdatePage (modal)");
                // Ignorieren closes the prompt without opening the store, and the prompt comes
                // back on the next run.
                Assert.DoesNotContain("[device] open store", phone.Do("tap Ignorieren", "== HomeView"));
                phone = phone.Restart("99.0");
                phone.WaitFor("== NewUpdatePage (modal)");
                var shown = phone.Do("tap Aktualisieren", "== HomeView");
                // Aktualisieren opens the store entry of the Droid app with the version given.
                Assert.Contains("[device] open store market://details?id=BelvoLix.Droid (version 99.0)", shown);
            }
            finally
            {
                phone.Dispose();
            }
        }
    }
}
