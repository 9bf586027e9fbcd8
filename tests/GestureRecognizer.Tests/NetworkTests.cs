/*
 * Drives training, verification and recognition through the main window on gestures saved into the
 * test's own folder. Train writes a layout and two gestures, sets the training settings, and
 * presses Start training. It then pumps messages until training ends. Tests open a second window
 * to check what was written to disk.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GestureRecognizer;
using GestureRecognizer.Properties;
using NeuralNetworks;
using NeuralNetworks.ActivationFunctions;
using Xunit;

public class NetworkTests : WindowTest
{
    /// <summary>
    /// Two gestures with training and test sets, trained through the Train dialog.
    /// </summary>
    private static TestWindow Train()
    {
        // The layout is written first, to the place the settings dialog reads it from.
        TestWindow.SaveLayout();
        // Each gesture gets 20 training examples and 10 test examples.
        TestWindow.SaveGesture("Corner", TestWindow.Corner, 20, 10);
        TestWindow.SaveGesture("Peak", TestWindow.Peak, 20, 10);
        Settings.Default.LearningRate = 0.5m;
        Settings.Default.Momentum = 0.1m;
        Settings.Default.ErrorLimit = 0.01m;
        // A cap of 300 epochs keeps the run short. TrainUntrainedOnly set to false trains every
        // gesture that has a training set.
        Settings.Default.MaximumEpochs = 300;
        Settings.Default.UseNegativeExamples = true;
        Settings.Default.MaximumNegativesExamples = 10;
        Settings.Default.TrainUntrainedOnly = false;

        TestWindow window = new TestWindow();
        Dialogs.Answer(delegate (Form form) { Dialogs.Press(form, "Start training"); });
        window.ClickMenu("Train");
        // ClickMenu returns once the dialog is done, and training keeps running until Action is
        // back to Acquiring.
        window.WaitForTraining();
        return window;
    }

    [Fact]
    public void LayoutIsSavedAndReadBack()
    {
        using (TestWindow window = new TestWindow())
        {
            Dialogs.Answer(
                delegate (Form form)
                {
                    // Inputs is set to 12 before saving; the second step answers the Yes
                    // confirmation that follows.
                    Dialogs.Find<NumericUpDown>(form, "InputsNumericUpDown").Value = 12;
                    Dialogs.Press(form, "Save neural network");
                },
                delegate (Form form) { Dialogs.Press(form, "Yes"); });
            window.ClickMenu("Neural network settings");
        }

        // A new settings form reads the saved layout back from the data folder.
        using (NeuralNetworkSettingsForm layout = new NeuralNetworkSettingsForm(MainForm.DataFolder))
        {
            Assert.Equal(12, layout.InputsCount);
            Assert.Equal(new[] { 3, 2, 1 }, layout.Layers);
            Assert.Equal(1, layout.OutputsCount);
            Assert.IsType<LinearFunction>(layout.Functions[0]);
        }
    }

    [Fact]
    public void TrainingLowersTheErrorAndSavesNetworksAndThresholds()
    {
        // A gesture with no training and no test examples, which training must pass over.
        TestWindow.SaveGesture("Line", TestWindow.Line(new System.Drawing.PointF(0, 0), new System.Drawing.PointF(100, 0)), 0, 0);
        using (TestWindow window = Train())
        {
            // The last epoch's error is below the first.
            Assert.True(window.Errors[window.Errors.Count - 1] < window.Errors[0]);
            Assert.Contains("Line: no training set, passed over", window.Infos);
            Assert.Equal("Training finished", window.Status);
            Assert.Null(window.GesturesData["Line"].NeuralNetwork);
        }

        // A fresh window loads from disk, so the networks and thresholds it finds were saved.
        using (TestWindow window = new TestWindow())
        {
            foreach (string name in new[] { "Corner", "Peak" })
            {
                GestureRecognizerData data = window.GesturesData[name];
                Assert.NotNull(data.NeuralNetwork);
                Assert.InRange(data.Gesture.Threshold, 1e-6, 2);
                // Paths are relative to the test's working folder.
                Assert.True(File.Exists(Path.Combine("Gestures", name, name + "_NN.xml")));
            }
        }
    }

    [Fact]
    public void VerificationCountsEachGestureOnTheTestSets()
    {
        using (TestWindow window = new TestWindow())
        {
            // With nothing saved, there is nothing to verify.
            window.ClickMenu("Verify");
            Assert.Equal("No trained gesture with a test set to verify", window.Status);
        }

        // A network whose weights are all 0 answers 0: its distance is 1 from the all-ones
        // target of a gesture's own examples and 1 from the target of the others'.
        foreach (string name in new[] { "Corner", "Peak" })
        {
            // No training set; Corner gets 10 test examples and Peak gets 4.
            GestureRecognizerData data = TestWindow.SaveGesture(name, name == "Corner" ? TestWindow.Corner : TestWindow.Peak, 0, name == "Corner" ? 10 : 4);
            NeuralNetwork net = new NeuralNetwork(10, new[] { 1, 1 }, new[] { new double[1], new double[1] },
                new IActivationFunction[] { new LinearFunction(), new LinearFunction() });
            // Indexes 0 to 10 of the single first-layer neuron are zeroed, so the output is always
            // 0.
            for (int i = 0; i <= 10; i++)
            {
                net[0][0][i] = 0;
            }
            data.NeuralNetwork = net;
            // At distance 1, Corner's threshold of 1.5 passes its own 10 examples and rejects
            // Peak's 4. Peak's threshold of 0.5 fails its own 4, giving 4 false negatives, and
            // counts Corner's 10 as false positives.
            data.Gesture.Threshold = name == "Corner" ? 1.5 : 0.5;
            data.Save();
        }

        using (TestWindow window = new TestWindow())
        {
            window.ClickMenu("Verify");

            // One monitor per gesture that has a network and a test set.
            Assert.Equal(2, window.Monitors.Length);
            Assert.Equal(GestureMainForm.ActionMode.Acquiring, window.Action);
            Assert.Contains("Corner: true positives 10, false positives 0, false negatives 0, precision 1.00, recall 1.00", window.Infos);
            Assert.Contains("Peak: true positives 0, false positives 10, false negatives 4, precision 0.00, recall 0.00", window.Infos);
        }
    }

    [Fact]
    public void StrokesAreRecognisedByTheNearestNetwork()
    {
        using (TestWindow window = new TestWindow())
        {
            window.Draw(TestWindow.Corner);
            // No gesture has a network yet.
            Assert.Equal("No trained gesture: train the networks first", window.Status);
        }

        using (TestWindow window = Train())
        {
            window.Draw(TestWindow.Corner);
            // Results are listed nearest first, one line per trained gesture.
            Assert.StartsWith("1. Corner: distance", window.Infos[0]);
            Assert.Equal(2, window.Infos.Length);
            Assert.Contains("Corner", window.Status);

            // The Peak shape moved 50 to the left must still be recognised as Peak.
            window.Draw(TestWindow.Line(new System.Drawing.PointF(100, 400), new System.Drawing.PointF(200, 200), new System.Drawing.PointF(300, 400)));
            Assert.StartsWith("1. Peak: distance", window.Infos[0]);
            Assert.Contains("Peak", window.Status);

            // A single-point stroke is refused.
            window.Draw(new System.Drawing.PointF(5, 5));
            Assert.StartsWith("Refused", window.Status);
        }
    }
}
