using Xunit;

namespace Tests
{
    public class BootTests
    {
        // Job 1: boot loads the player, registers the services and opens the main menu.
        [Fact]
        public void BootOpensTheMainMenu()
        {
            Play play = new Play();
            play.Run("screen");
            Assert.Contains("MainMenuController", play.Out(1));
            Assert.Contains("Campaign", play.Out(1));
            Assert.DoesNotContain("[Exception]", play.Log);
        }
    }
}
