using System.Windows.Forms;
using Xunit;

namespace coolMPlayer.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsIndexPageAndSignInNode()
        {
            Assert.NotNull(Ui.Main);
            var browser = Ui.Get<ExtendedWebBrowser2.ExtendedWebBrowser>(Ui.Main, "browser");
            Assert.True(Ui.WaitFor(() => browser.Url == VideoPlayerHelper.UriIndex));
            Assert.True(Ui.Do(() => browser.DocumentText.Contains("classid")));
            var tree = Ui.Get<TreeView>(Ui.Main, "tvNav");
            Assert.Equal("请先登录…", Ui.Do(() => tree.Nodes[0].Text));
            Assert.True(Ui.Do(() => Ui.Main.Visible && Ui.Get<MenuStrip>(Ui.Main, "menuTop").Visible));
        }

        [Fact]
        public void SecondStartBringsTheFirstWindowForward()
        {
            Ui.Do(() => Ui.Main.Visible = false);
            var second = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "coolMPlayer.exe") + "\"") { UseShellExecute = false });
            Assert.True(second.WaitForExit(30000));
            Assert.True(Ui.WaitFor(() => Ui.Main.Visible));
        }
    }
}
