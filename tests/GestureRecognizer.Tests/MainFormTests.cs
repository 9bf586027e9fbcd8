/*
 * Opens the main window and checks its top menu items, the dialog each of the first three opens,
 * and the text shown for the current network. Dialogs.Answer is always queued before the click,
 * because the click waits in the modal dialog until a queued step closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GestureRecognizer;
using Xunit;

public class MainFormTests : WindowTest
{
    [Fact]
    public void MainWindowOpensWithItsMenu()
    {
        using (TestWindow window = new TestWindow())
        {
            List<string> items = new List<string>();
            foreach (ToolStripItem item in window.MainMenuStrip.Items)
            {
                // Mnemonic ampersands are removed so the plain text can be compared.
                items.Add(item.Text.Replace("&", ""));
            }
            Assert.True(window.Visible);
            Assert.Equal(new[] { "Manage gestures", "Neural network settings", "Train", "Verify" }, items);
        }
    }

    [Fact]
    public void MenuItemsOpenTheirDialogs()
    {
        using (TestWindow window = new TestWindow())
        {
            List<Type> opened = new List<Type>();
            foreach (string item in new[] { "Manage gestures", "Neural network settings", "Train" })
            {
                // One step is queued before each click: it records the dialog's type and closes
                // it.
                Dialogs.Answer(delegate (Form form) { opened.Add(form.GetType()); form.Close(); });
                window.ClickMenu(item);
            }
            Assert.Equal(new[] { typeof(GestureManagementForm), typeof(NeuralNetworkSettingsForm), typeof(NeuralNetworkTrainForm) }, opened);
            // Once every dialog is closed, the window is back in Acquiring.
            Assert.Equal(GestureMainForm.ActionMode.Acquiring, window.Action);
        }
    }

    [Fact]
    public void ShowCurrentNeuralNetworkShowsItsLayers()
    {
        using (TestWindow window = new TestWindow())
        {
            string shown = null;
            // The first step presses the button that opens a second dialog. The second step reads
            // that dialog's text, and the settings dialog is closed after it.
            Dialogs.Answer(
                delegate (Form form) { Dialogs.Press(form, "Show current neural network"); form.Close(); },
                delegate (Form form) { shown = Dialogs.Find<TextBox>(form)[0].Text; form.Close(); });
            window.ClickMenu("Neural network settings");

            // The working folder is empty, so the network shown is the one the program builds with
            // nothing saved.
            Assert.Contains("Inputs: 10", shown);
            Assert.Contains("Layer 2:" + Environment.NewLine + "\tNeuron 0 (Bias: 0, Function: SigmoidFunction [1])", shown);
        }
    }
}
