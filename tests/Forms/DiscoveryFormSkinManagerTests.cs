using System.Drawing;
using FacebookDiscovery.Forms;
using Xunit;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// The shared window colour: greys are kept between 65 and 200, a colour that is not opaque
    /// gives the default, and every registered window but those overriding it takes the colour.
    /// </summary>
    [Collection("Forms")]
    public class DiscoveryFormSkinManagerTests
    {
        [Fact]
        public void GreysAreClampedAndOtherColoursKept()
        {
            DiscoveryFormSkinManager.DrawColor = Color.FromArgb(30, 30, 30);
            Assert.Equal(Color.FromArgb(65, 65, 65), DiscoveryFormSkinManager.DrawColor);

            DiscoveryFormSkinManager.DrawColor = Color.FromArgb(250, 250, 250);
            Assert.Equal(Color.FromArgb(200, 200, 200), DiscoveryFormSkinManager.DrawColor);

            DiscoveryFormSkinManager.DrawColor = Color.FromArgb(30, 200, 30);
            Assert.Equal(Color.FromArgb(30, 200, 30), DiscoveryFormSkinManager.DrawColor);
        }

        [Fact]
        public void TranslucentColourFallsBackToTheDefault()
        {
            DiscoveryFormSkinManager.DrawColor = Color.FromArgb(100, 10, 20, 30);

            Assert.Equal(DiscoveryFormSkinManager.DefaultColor, DiscoveryFormSkinManager.DrawColor);
        }

        [Fact]
        public void WindowsTakeTheColourUnlessTheyOverrideIt()
        {
            using (Window plain = new Window())
            using (Window own = new Window())
            {
                own.OverrideDrawColor = true;
                own.BackColor = Color.FromArgb(25, 25, 25);
                // Windows join the manager when they load.
                plain.Show();
                own.Show();

                DiscoveryFormSkinManager.DrawColor = Color.FromArgb(10, 120, 60);

                Assert.Equal(Color.FromArgb(10, 120, 60), plain.BackColor);
                Assert.Equal(Color.FromArgb(25, 25, 25), own.BackColor);
            }
        }
    }
}
