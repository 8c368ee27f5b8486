/*
 * Starts the real program through Phone against the Server and reads back what the screen shows.
 * It checks that consent is asked once before reaching the home view, and that a disabled merchant
 * gets the disabled page.
 */
using Xunit;

namespace BelvoLix.Tests
{
    // Starting the app, through the real program against the server stand-in.
    public class StartTests
    {
        [Fact]
        public void ConsentIsAskedOnceThenHome()
        {
            using var server = new Server();
            // Not a using declaration because Restart replaces phone, and the finally must dispose
            // whichever instance is current.
            var phone = new Phone(server, accepted: false);
            try
            {
                phone.WaitFor("[button] Akzeptieren (tap) (disabled)");
                phone.Send("tap Ich habe die Datenschutzbestimmungen gelesen");
                // With only one box ticked, Accept stays disabled. Both boxes are needed to reach
                // the home view.
                phone.Do("tap Akzeptieren", "? disabled");
                phone.Send("tap Ich akzeptiere die Allgemeinen");
                phone.Do("tap Akzeptieren", "== HomeView");
                phone = phone.Restart();
                var shown = phone.WaitFor("== HomeView");
                Assert.DoesNotContain("Datenschutz & AGB", shown);
            }
            finally
            {
                phone.Dispose();
            }
        }

        [Fact]
        public void DisabledMerchantShowsDisabledPage()
        {
            // Changes the served merchant data: disabled, with a distinct phone number the test
            // can wait for.
            using var server = new Server(d =>
            {
                d["app"]["enabled"] = false;
                d["app"]["configuration"]["company"]["phone"] = "+43 1 9876543";
            });
            using var phone = new Phone(server);
            var shown = phone.WaitFor("+43 1 9876543");
            Assert.Contains("== DisabledPage", shown);
            Assert.Contains("Trattoria Belvedere", shown);
            Assert.DoesNotContain("== HomeView", shown);
        }
    }
}
