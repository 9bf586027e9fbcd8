using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GestureRecognizer;
using MouseGestures;
using NeuralNetworks;
using NeuralNetworks.ActivationFunctions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The main window as the program opens it, with the right-button strokes, the status line, the
/// info list and the training chart within a test's reach.
/// </summary>
public class TestWindow : MainForm
{
    public TestWindow()
    {
        this.Show();
    }

    /// <summary>
    /// A right-button stroke: down at the first point, a move to each point, up at the last.
    /// </summary>
    public void Draw(params PointF[] points)
    {
        this.OnMouseDown(new MouseEventArgs(MouseButtons.Right, 1, (int)points[0].X, (int)points[0].Y, 0));
        foreach (PointF p in points)
        {
            this.OnMouseMove(new MouseEventArgs(MouseButtons.Right, 0, (int)p.X, (int)p.Y, 0));
        }
        this.OnMouseUp(new MouseEventArgs(MouseButtons.Right, 1, (int)points[points.Length - 1].X, (int)points[points.Length - 1].Y, 0));
    }

    public void ClickMenu(string text)
    {
        foreach (ToolStripItem item in this.MainMenuStrip.Items)
        {
            if (item.Text.Replace("&", "") == text)
            {
                item.PerformClick();
                return;
            }
        }
        throw new ArgumentException("No menu item " + text);
    }

    public string Status
    {
        get { return ((StatusStrip)this.Controls.Find("StatusBar", true)[0]).Items[0].Text; }
    }

    public string[] Infos
    {
        get
        {
            ListBox list = (ListBox)this.Controls.Find("InfoList", true)[0];
            string[] infos = new string[list.Items.Count];
            list.Items.CopyTo(infos, 0);
            return infos;
        }
    }

    public List<double> Errors
    {
        get { return this.m_Errors; }
    }

    public PerformanceMonitor[] Monitors
    {
        get { return this.m_Monitors; }
    }

    /// <summary>
    /// Lets the window handle its messages until training has ended.
    /// </summary>
    public void WaitForTraining()
    {
        DateTime limit = DateTime.Now.AddMinutes(2);
        while (this.Action == ActionMode.Training && DateTime.Now < limit)
        {
            Application.DoEvents();
            Thread.Sleep(5);
        }
        Application.DoEvents();
        Assert.Equal(ActionMode.Acquiring, this.Action);
    }

    public static PointF[] Line(params PointF[] corners)
    {
        List<PointF> points = new List<PointF>();
        for (int i = 0; i + 1 < corners.Length; i++)
        {
            for (int k = 0; k < 10; k++)
            {
                points.Add(new PointF(corners[i].X + (corners[i + 1].X - corners[i].X) * k / 10, corners[i].Y + (corners[i + 1].Y - corners[i].Y) * k / 10));
            }
        }
        points.Add(corners[corners.Length - 1]);
        return points.ToArray();
    }

    public static readonly PointF[] Corner = Line(new PointF(150, 200), new PointF(350, 200), new PointF(350, 400));
    public static readonly PointF[] Peak = Line(new PointF(150, 400), new PointF(250, 200), new PointF(350, 400));

    /// <summary>
    /// The default layout with a bias of 1 on every neuron, kept where the settings dialog keeps
    /// it.
    /// </summary>
    public static void SaveLayout()
    {
        Directory.CreateDirectory(MainForm.DataFolder);
        new NeuralNetwork(10, new[] { 3, 2, 1 },
            new[] { new double[] { 1, 1, 1 }, new double[] { 1, 1 }, new double[] { 1 } },
            new IActivationFunction[] { new LinearFunction(), new SigmoidFunction(), new SigmoidFunction() })
            .Save(MainForm.DataFolder + NeuralNetworkSettingsForm.DEFAULT_NET_NAME);
    }

    /// <summary>
    /// A gesture kept in the data folder as the program keeps it, with noisy sets of the given
    /// sizes.
    /// </summary>
    public static GestureRecognizerData SaveGesture(string name, PointF[] points, int training, int test)
    {
        Directory.CreateDirectory(MainForm.DataFolder);
        GestureRecognizerData data = new GestureRecognizerData(new Gesture(name, points));
        if (training > 0)
        {
            data.TrainingSet.Create(data.Gesture, training, true);
        }
        if (test > 0)
        {
            data.TestSet.Create(data.Gesture, test, true);
        }
        data.Save(MainForm.GetDataPath(name));
        return data;
    }
}

/// <summary>
/// Answers the modal dialogs that the program opens: each step acts on the next form that
/// opens, in order, from the message loop of the dialog itself; a test that leaves a dialog
/// unanswered waits for it.
/// </summary>
public static class Dialogs
{
    public static void Answer(params Action<Form>[] steps)
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        List<Form> answered = new List<Form>();
        int next = 0;
        timer.Interval = 50;
        timer.Tick += delegate
        {
            if (next == steps.Length)
            {
                timer.Stop();
                return;
            }
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                Form form = Application.OpenForms[i];
                if (form.Visible && !(form is MainForm) && !answered.Contains(form))
                {
                    // Posted, so that the tick ends first: a step that opens another dialog
                    // waits in its loop, where the next ticks answer that one.
                    Action<Form> step = steps[next++];
                    answered.Add(form);
                    form.BeginInvoke(new MethodInvoker(delegate
                    {
                        // A step that fails closes its dialog, so the test goes on to fail.
                        try
                        {
                            step(form);
                        }
                        catch (Exception)
                        {
                            form.Close();
                        }
                    }));
                    return;
                }
            }
        };
        timer.Start();
    }

    /// <summary>
    /// Clicks the button whose text, without its mnemonic, is the given one.
    /// </summary>
    public static void Press(Form form, string text)
    {
        foreach (Button button in Find<Button>(form))
        {
            if (button.Text.Replace("&", "") == text)
            {
                button.PerformClick();
                return;
            }
        }
        throw new ArgumentException("No button " + text + " on " + form.Text);
    }

    public static T Find<T>(Form form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true)[0];
    }

    public static List<T> Find<T>(Control parent) where T : Control
    {
        List<T> found = new List<T>();
        foreach (Control control in parent.Controls)
        {
            if (control is T)
            {
                found.Add((T)control);
            }
            found.AddRange(Find<T>(control));
        }
        return found;
    }

    /// <summary>
    /// Types the text into the dialog's text box and confirms it.
    /// </summary>
    public static Action<Form> Type(string text)
    {
        return delegate (Form form)
        {
            Find<TextBox>(form)[0].Text = text;
            Press(form, "OK");
        };
    }
}

/// <summary>
/// Each test runs in a new empty working folder, where the program keeps its Gestures\ data,
/// and its window's progress reports come back on the test's thread.
/// </summary>
public abstract class WindowTest : IDisposable
{
    private readonly string m_Previous = Environment.CurrentDirectory;
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "GestureRecognizerTest" + Guid.NewGuid().ToString("N"));

    protected WindowTest()
    {
        Directory.CreateDirectory(this.Folder);
        Environment.CurrentDirectory = this.Folder;
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = this.m_Previous;
        Directory.Delete(this.Folder, true);
    }
}
