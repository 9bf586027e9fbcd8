using System.Windows.Forms;
using GestureRecognizer;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void MainWindowOpensWithItsMenu()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            Assert.Equal(4, form.MainMenuStrip.Items.Count);
        }
    }
}
