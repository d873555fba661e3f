/*
 * Checks the running program through Ui's single shared window: what it showed on start, and that
 * a second launch under mono exits and brings the hidden first window back.
 */
using System.Windows.Forms;
using Xunit;

namespace coolMPlayer.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsIndexPageAndSignInNode()
        {
            Assert.Equal(System.IO.File.ReadAllText(VideoPlayerHelper.UriIndex.LocalPath), Ui.StartPage);
            Assert.Equal("请先登录…", Ui.StartNode);
            Assert.True(Ui.Do(() => Ui.Main.Visible && Ui.Get<MenuStrip>(Ui.Main, "menuTop").Visible));
        }

        [Fact]
        public void SecondStartBringsTheFirstWindowForward()
        {
            // Hide the window first, so that the later visibility check can only pass if it is
            // shown again.
            Ui.Do(() => Ui.Main.Visible = false);
            var second = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "coolMPlayer.exe") + "\"") { UseShellExecute = false });
            // The second process must end within 30 seconds.
            Assert.True(second.WaitForExit(30000));
            Assert.True(Ui.WaitFor(() => Ui.Main.Visible));
        }
    }
}
