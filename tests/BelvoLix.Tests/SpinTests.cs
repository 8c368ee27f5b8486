using Xunit;

namespace BelvoLix.Tests
{
    // Spin and win: the spin page, the win recorded by the operator for this device, shown on the order page.
    public class SpinTests
    {
        [Fact]
        public void SpinAndWin()
        {
            using var server = new Server();
            using var phone = new Phone(server);
            phone.OpenMenu();
            phone.WaitFor("Glücksrad (tap)");
            Assert.Contains("spin2win/YOUR_STORE_ID?deviceId=" + phone.DeviceId, phone.Do("tap Glücksrad", "== SpinPage"));
            server.Post($"/operator/spinwin?deviceId={phone.DeviceId}&type=Product&product=Tiramisu&name=Gratis%20Dessert");
            var shown = phone.WaitFor("Glücksrad-Gewinn: Tiramisu", 40);
            shown = shown.Substring(shown.LastIndexOf("== "));
            Assert.StartsWith("== OrderView", shown);
            Assert.DoesNotContain("Glücksrad (tap)", shown);
        }
    }
}
