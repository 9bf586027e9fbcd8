/*
 * Drives the real window through TestWindow and answers its modal dialogs with Dialogs. The tests
 * check the Action mode, the status and info lines, the loaded gestures and the files under
 * Gestures. Each test first writes what it needs with TestWindow.SaveGesture or SaveLayout, then
 * opens the window so LoadGestures reads it. After that it clicks menus, draws strokes and answers
 * dialogs in the order they open, registering the handlers given to Dialogs.Answer before the
 * action that opens the dialog.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GestureRecognizer;
using MouseGestures;
using Xunit;

public class GestureTests : WindowTest
{
    /// <summary>
    /// Picks the first entry of the manager's list, which is the only one when a single gesture was
    /// saved, then presses the button.
    /// </summary>
    private static void ChooseFirstGesture(Form manager, string button)
    {
        Dialogs.Find<ListBox>(manager, "KnownGesturesList").SelectedIndex = 0;
        Dialogs.Press(manager, button);
    }

    [Fact]
    public void CreateGestureNamesTheNextStrokeAndSavesIt()
    {
        using (TestWindow window = new TestWindow())
        {
            // The folder exists straight after opening because LoadGestures creates it.
            Assert.True(Directory.Exists("Gestures"));
            Dialogs.Answer(delegate (Form form) { Dialogs.Press(form, "Create gesture"); });
            window.ClickMenu("Manage gestures");
            Assert.Equal(GestureMainForm.ActionMode.Recording, window.Action);

            // The name is answered before drawing, since CreateGesture asks for it while handling
            // the stroke.
            Dialogs.Answer(Dialogs.Type("Corner"));
            window.Draw(TestWindow.Corner);

            Assert.Equal(GestureMainForm.ActionMode.Acquiring, window.Action);
            Assert.Equal(TestWindow.Corner.Length, window.GesturesData["Corner"].Gesture.Points);
            Assert.True(File.Exists(Path.Combine("Gestures", "Corner.xml")));
            // The gesture's parts go into a folder named after it.
            Assert.True(File.Exists(Path.Combine("Gestures", "Corner", "Corner_G.xml")));
            Assert.Equal("Gesture 'Corner' created", window.Status);
        }
    }

    [Fact]
    public void EmptyOrUsedNamesAndClicksAreRefusedWhileRecording()
    {
        TestWindow.SaveGesture("Corner", TestWindow.Corner, 0, 0);
        using (TestWindow window = new TestWindow())
        {
            window.OnNewGestureCreate();

            // A single point is refused before any name is asked, so no answer is queued for it.
            window.Draw(new PointF(10, 10));
            Assert.StartsWith("Refused", window.Status);
            // Spaces are trimmed to an empty name, which is refused.
            Dialogs.Answer(Dialogs.Type(" "));
            window.Draw(TestWindow.Peak);
            Assert.StartsWith("Refused", window.Status);
            Dialogs.Answer(Dialogs.Type("Corner"));
            window.Draw(TestWindow.Peak);
            Assert.StartsWith("Refused", window.Status);

            // Three refusals leave the mode at Recording and the loaded gesture unchanged.
            Assert.Equal(GestureMainForm.ActionMode.Recording, window.Action);
            Assert.Single(window.GesturesData);
            Assert.Equal(new Gesture("Corner", TestWindow.Corner), window.GesturesData["Corner"].Gesture);
        }
    }

    [Fact]
    public void GesturesAndTheirSetsAreLoadedAtStart()
    {
        TestWindow.SaveGesture("Corner", TestWindow.Corner, 20, 10);
        TestWindow.SaveGesture("Peak", TestWindow.Peak, 3, 0);
        // The layout file lies in the same folder but is passed over, so only two gestures load.
        TestWindow.SaveLayout();

        using (TestWindow window = new TestWindow())
        {
            Assert.Equal(2, window.GesturesData.Count);
            Assert.Equal(20, window.GesturesData["Corner"].TrainingSet.Gestures);
            Assert.Equal(10, window.GesturesData["Corner"].TestSet.Gestures);
            Assert.Equal(3, window.GesturesData["Peak"].TrainingSet.Gestures);
            Assert.Equal(0, window.GesturesData["Peak"].TestSet.Gestures);
            Assert.Equal(new Gesture("Peak", TestWindow.Peak), window.GesturesData["Peak"].Gesture);

            // The parts named in serialized data are read from their paths.
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                // The folder passed ends with a separator, as DataFolder does.
                window.GesturesData["Peak"].Serialize(Path.Combine("Gestures", "Peak") + Path.DirectorySeparatorChar, writer);
            }
            GestureRecognizerData read = new GestureRecognizerData(XmlReader.Create(new StringReader(text.ToString())));
            Assert.Equal("Peak", read.Name);
            Assert.Equal(3, read.TrainingSet.Gestures);
        }
        // Load reports a missing file by returning false.
        Assert.False(new Gesture("Peak", TestWindow.Peak).Load(Path.Combine("Gestures", "Missing.xml")));
    }

    [Fact]
    public void RemoveWithYesDeletesALoadedGesturesFiles()
    {
        TestWindow.SaveGesture("Peak", TestWindow.Peak, 3, 0);
        using (TestWindow window = new TestWindow())
        {
            // Two dialogs are answered in order: the manager, where Remove is pressed and the form
            // closed, then the confirmation, answered with Yes.
            Dialogs.Answer(
                delegate (Form form) { ChooseFirstGesture(form, "Remove gesture"); form.Close(); },
                delegate (Form form) { Dialogs.Press(form, "Yes"); });
            window.ClickMenu("Manage gestures");

            Assert.Empty(window.GesturesData);
            // Removal deletes both the main file and the gesture's folder of parts.
            Assert.Empty(Directory.GetFileSystemEntries("Gestures"));
        }
    }

    [Fact]
    public void AutomaticSetIsMadeOfNoisyCopiesAndSaved()
    {
        TestWindow.SaveGesture("Corner", TestWindow.Corner, 0, 0);
        using (TestWindow window = new TestWindow())
        {
            Dialogs.Answer(
                delegate (Form form) { ChooseFirstGesture(form, "Create training set"); },
                delegate (Form form)
                {
                    // Seven copies are requested, and the info line, the loaded set and the saved
                    // file must all show seven.
                    Dialogs.Find<NumericUpDown>(form, "GesturesToCreateNumericUpDown").Value = 7;
                    Dialogs.Press(form, "Add to gesture set");
                });
            window.ClickMenu("Manage gestures");

            GestureSet set = window.GesturesData["Corner"].TrainingSet;
            Assert.Equal(GestureMainForm.ActionMode.Acquiring, window.Action);
            Assert.Equal(new[] { "Gestures created: 7/7" }, window.Infos);
            Assert.Equal(7, set.Gestures);
            // The first copy differs from the gesture it was made from.
            Assert.NotEqual(window.GesturesData["Corner"].Gesture, set[0]);
            Assert.Equal(7, new GestureSet(Path.Combine("Gestures", "Corner", "Corner_TS.xml")).Gestures);
        }
    }

    [Fact]
    public void ManualSetTakesOneStrokeForEachGesture()
    {
        TestWindow.SaveGesture("Peak", TestWindow.Peak, 0, 0);
        using (TestWindow window = new TestWindow())
        {
            Dialogs.Answer(
                delegate (Form form) { ChooseFirstGesture(form, "Create test set"); },
                delegate (Form form)
                {
                    // Manual creation leaves the window waiting for strokes instead of building
                    // the set at once.
                    Dialogs.Find<RadioButton>(form, "ManualCreationRadioButton").Checked = true;
                    Dialogs.Find<NumericUpDown>(form, "GesturesToCreateNumericUpDown").Value = 2;
                    Dialogs.Press(form, "Add to gesture set");
                });
            window.ClickMenu("Manage gestures");
            Assert.Equal(GestureMainForm.ActionMode.ManualCreatingGestureSet, window.Action);

            window.Draw(TestWindow.Peak);
            // A click between strokes is refused and not counted, so the line still reads 1/2.
            window.Draw(new PointF(10, 10));
            Assert.Equal(new[] { "Gestures created: 1/2" }, window.Infos);
            Assert.StartsWith("Refused", window.Status);
            window.Draw(TestWindow.Corner);

            GestureSet set = new GestureSet(Path.Combine("Gestures", "Peak", "Peak_VS.xml"));
            Assert.Equal(GestureMainForm.ActionMode.Acquiring, window.Action);
            Assert.Equal(new[] { "Gestures created: 2/2" }, window.Infos);
            Assert.Equal(2, set.Gestures);
            // Names use the index before it is raised, so the second stroke is Peak_1.
            Assert.Equal("Peak_1", set[1].Name);
            // The two are equal although the names differ, so this comparison rests on the points
            // of the Corner stroke.
            Assert.Equal(new Gesture("", TestWindow.Corner), set[1]);
        }
    }
}
