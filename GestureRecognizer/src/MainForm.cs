/*
 * Runs the gesture window. At start it loads every gesture main file in the data folder into
 * m_GesturesData. After that, each stroke is routed by the current Action to naming a new gesture,
 * filling a gesture set by hand, or recognition by the trained networks. Training runs on the
 * inherited Worker, which builds one network per gesture from the saved layout and the settings.
 * The worker talks back to the window only through progress reports, and the payload type picks
 * what is updated. Verification runs on the window's thread and fills m_Monitors, while the status
 * label and the info list show the messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using NeuralNetworks;
using NeuralNetworks.Training;
using NeuralNetworks.Utilities;
using MouseGestures;
using MouseGestures.Utilities;
using GestureRecognizer.Properties;

namespace GestureRecognizer
{
    /// <summary>
    /// The main window: strokes drawn on the grid with the right mouse button create gestures,
    /// fill gesture sets by hand or are recognised, the menu opens the gesture manager and the
    /// network dialogs, and the status line and the info list report.
    /// </summary>
    public class MainForm : GestureMainForm
    {
        #region Components

        private System.Windows.Forms.MenuStrip MainMenu;
        private System.Windows.Forms.ToolStripMenuItem ManageGesturesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NeuralNetworkSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TrainMenuItem;
        private System.Windows.Forms.ToolStripMenuItem VerifyMenuItem;
        private System.Windows.Forms.ListBox InfoList;
        private System.Windows.Forms.StatusStrip StatusBar;
        private System.Windows.Forms.ToolStripStatusLabel StatusLabel;

        #endregion

        #region Data folder

        /// <summary>
        /// GESTURE_DATA_FOLDER with this platform's separator: Mono maps a backslash when it opens
        /// a file, but not in File.Exists, File.Delete or the Directory methods.
        /// </summary>
        public static readonly string DataFolder = GestureRecognizerData.GESTURE_DATA_FOLDER.Replace('\\', Path.DirectorySeparatorChar);

        /// <summary>
        /// The main file of a gesture, Gestures\name.xml; its parts go into Gestures\name\.
        /// </summary>
        public static string GetDataPath(string name)
        {
            // DataFolder ends with a separator, so "Corner" gives Gestures/Corner.xml on a
            // platform that uses slashes.
            return DataFolder + name + ".xml";
        }

        /// <summary>
        /// Creates the folder when it is missing and loads every gesture main file in it, passing
        /// over the network layout that NeuralNetworkSettingsForm keeps there.
        /// </summary>
        private void LoadGestures()
        {
            // This does nothing when the folder exists, so a first run starts with an empty folder
            // and no gestures.
            Directory.CreateDirectory(DataFolder);
            foreach (string path in Directory.GetFiles(DataFolder, "*.xml"))
            {
                // Only the file name is compared, and only .xml files are listed, so
                // DEFAULT_NET_NAME must include the .xml extension to be passed over.
                if (Path.GetFileName(path) != NeuralNetworkSettingsForm.DEFAULT_NET_NAME)
                {
                    GestureRecognizerData data = new GestureRecognizerData(path);
                    // The key is the name read from the file, not the file name. The indexer
                    // overwrites, so of two files with the same stored name, the one read last
                    // wins.
                    this.m_GesturesData[data.Name] = data;
                }
            }
        }

        #endregion

        #region Init & Dispose

        public MainForm()
        {
            // This runs first because ShowMessage below writes to StatusLabel, which exists only
            // after InitializeComponent.
            this.InitializeComponent();
            this.LoadGestures();
            this.ShowMessage("Ready: " + this.m_GesturesData.Count + " gestures loaded", MessageType.Normal);
        }

        /// <summary>
        /// Besides building the controls, this hooks the inherited Worker's three handlers. DoWork
        /// runs on a pool thread, while ProgressChanged and RunWorkerCompleted run on the window's
        /// thread that started the worker.
        /// </summary>
        private void InitializeComponent()
        {
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.ManageGesturesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NeuralNetworkSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TrainMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VerifyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.InfoList = new System.Windows.Forms.ListBox();
            this.StatusBar = new System.Windows.Forms.StatusStrip();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.MainMenu.SuspendLayout();
            this.StatusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu
            // 
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ManageGesturesMenuItem,
            this.NeuralNetworkSettingsMenuItem,
            this.TrainMenuItem,
            this.VerifyMenuItem});
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(640, 24);
            this.MainMenu.TabIndex = 0;
            // 
            // ManageGesturesMenuItem
            // 
            this.ManageGesturesMenuItem.Name = "ManageGesturesMenuItem";
            this.ManageGesturesMenuItem.Text = "&Manage gestures";
            this.ManageGesturesMenuItem.Click += new System.EventHandler(this.ManageGesturesMenuItem_Click);
            // 
            // NeuralNetworkSettingsMenuItem
            // 
            this.NeuralNetworkSettingsMenuItem.Name = "NeuralNetworkSettingsMenuItem";
            this.NeuralNetworkSettingsMenuItem.Text = "&Neural network settings";
            this.NeuralNetworkSettingsMenuItem.Click += new System.EventHandler(this.NeuralNetworkSettingsMenuItem_Click);
            // 
            // TrainMenuItem
            // 
            this.TrainMenuItem.Name = "TrainMenuItem";
            this.TrainMenuItem.Text = "&Train";
            this.TrainMenuItem.Click += new System.EventHandler(this.TrainMenuItem_Click);
            // 
            // VerifyMenuItem
            // 
            this.VerifyMenuItem.Name = "VerifyMenuItem";
            this.VerifyMenuItem.Text = "&Verify";
            this.VerifyMenuItem.Click += new System.EventHandler(this.VerifyMenuItem_Click);
            // 
            // InfoList
            // 
            // Menu and list together are 120 pixels high, where the training chart starts.
            this.InfoList.Dock = System.Windows.Forms.DockStyle.Top;
            this.InfoList.IntegralHeight = false;
            this.InfoList.Location = new System.Drawing.Point(0, 24);
            this.InfoList.Name = "InfoList";
            this.InfoList.Size = new System.Drawing.Size(640, 96);
            this.InfoList.TabIndex = 1;
            // 
            // StatusBar
            // 
            this.StatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel});
            this.StatusBar.Location = new System.Drawing.Point(0, 458);
            this.StatusBar.Name = "StatusBar";
            this.StatusBar.Size = new System.Drawing.Size(640, 22);
            this.StatusBar.TabIndex = 2;
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Text = "Ready";
            // 
            // Worker
            // 
            this.Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Worker_DoWork);
            this.Worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.Worker_ProgressChanged);
            this.Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.InfoList);
            this.Controls.Add(this.StatusBar);
            this.Controls.Add(this.MainMenu);
            this.MainMenuStrip = this.MainMenu;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Gesture recognizer";
            this.MainMenu.ResumeLayout(false);
            this.MainMenu.PerformLayout();
            this.StatusBar.ResumeLayout(false);
            this.StatusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Menu

        /// <summary>
        /// OK asks for a new gesture; the sets are created while the dialog closes.
        /// </summary>
        private void ManageGesturesMenuItem_Click(object sender, EventArgs e)
        {
            // The window is passed so the manager can change its gestures, as removal does. The
            // using block disposes the dialog once it closes.
            using (GestureManagementForm form = new GestureManagementForm(this))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // This puts the window into recording, so the next stroke goes to
                    // CreateGesture.
                    this.OnNewGestureCreate();
                }
            }
        }

        private void NeuralNetworkSettingsMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog gets DataFolder, where the layout that training reads is kept next to the
            // gestures.
            using (NeuralNetworkSettingsForm form = new NeuralNetworkSettingsForm(DataFolder))
            {
                form.ShowDialog(this);
            }
        }

        private void TrainMenuItem_Click(object sender, EventArgs e)
        {
            using (NeuralNetworkTrainForm form = new NeuralNetworkTrainForm(this))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // StartTraining comes from the base window and runs before OnTrainingStarted
                    // launches the worker.
                    this.StartTraining();
                    this.OnTrainingStarted();
                }
            }
        }

        private void VerifyMenuItem_Click(object sender, EventArgs e)
        {
            // Verification finishes before this handler returns, since OnVerifyingStarted does its
            // work on the window's thread.
            this.StartVerifying();
            this.OnVerifyingStarted();
        }

        #endregion

        #region Messages

        public override void ShowMessage(string message, MessageType type)
        {
            this.StatusLabel.Text = message;
        }

        public override void ShowInfos(string[] messages, MessageType type)
        {
            // The list is replaced, not appended to, so callers that report step by step pass all
            // lines so far, as Worker_DoWork does.
            this.InfoList.Items.Clear();
            this.InfoList.Items.AddRange(messages);
        }

        public override void ShowInfos(string messages, MessageType type)
        {
            this.ShowInfos(new string[] { messages }, type);
        }

        public override void OnClear()
        {
            // Only the info list is cleared; the status line keeps its last message.
            this.InfoList.Items.Clear();
        }

        #endregion

        #region Strokes

        /// <summary>
        /// A stroke names a new gesture while recording, becomes the next gesture of a set drawn
        /// by hand, or is recognised when idle.
        /// </summary>
        protected override void OnGestureDrawn(PointF[] points)
        {
            // A gesture needs one segment: a click leaves the window in its mode.
            if (points.Length < 2)
            {
                this.ShowMessage("Refused: a stroke needs at least two points", MessageType.Normal);
                return;
            }
            // Modes other than these three drop the stroke without a message.
            switch (this.Action)
            {
                case ActionMode.Recording:
                    this.CreateGesture(points);
                    break;
                case ActionMode.ManualCreatingGestureSet:
                    this.AddToGestureSet(points);
                    break;
                case ActionMode.Acquiring:
                    this.Recognize(points);
                    break;
            }
        }

        private void CreateGesture(PointF[] points)
        {
            // InputBox returns an empty string when cancelled, which the check below refuses. Trim
            // also turns a name made of spaces into an empty one.
            string name = Interaction.InputBox("Name of the new gesture:", "New gesture", "", -1, -1).Trim();
            if (name == "" || this.m_GesturesData.ContainsKey(name))
            {
                this.ShowMessage("Refused: the name is empty or used already; draw the gesture again", MessageType.Normal);
                // Returning leaves Action at Recording, so the next stroke asks for a name again.
                return;
            }

            GestureRecognizerData data = new GestureRecognizerData(new Gesture(name, points));
            this.m_GesturesData.Add(name, data);
            data.Save(GetDataPath(name));
            // The gesture is saved before the base window leaves recording.
            this.OnNewGestureCreated();
            this.ShowMessage("Gesture '" + name + "' created", MessageType.Normal);
        }

        private void AddToGestureSet(PointF[] points)
        {
            // The index is read before ShowGestureCreated raises it, so the first stroke is named
            // name_0 and the second name_1.
            this.m_CreatedGestures[this.m_GesturesCreated] = new Gesture(this.m_DataToCreateSetTo.Name + "_" + this.m_GesturesCreated, points);
            // This must run before the check because it raises m_GesturesCreated. With two to
            // create, the second stroke makes the count 2 and ends the set.
            this.ShowGestureCreated();
            if (this.m_GesturesCreated == this.m_GesturesToCreate)
            {
                // The set is built only once all strokes are drawn; until then the strokes wait in
                // m_CreatedGestures.
                this.m_GestureSetToCreate.Create(this.m_CreatedGestures, this.m_Replace);
                this.EndGestureSetCreation();
            }
        }

        protected override void OnAutoCreatingGestureSet()
        {
            // An m_Index of -1 takes the gesture itself as the base. Any other value takes that
            // member of the set being created.
            Gesture base_gesture = (this.m_Index == -1) ? this.m_DataToCreateSetTo.Gesture : this.m_GestureSetToCreate[this.m_Index];

            // The handler is attached only for this Create call, so each copy it reports is
            // counted once and later calls are not counted here.
            this.m_DataToCreateSetTo.GestureCreated += this.OnGestureCreated;
            this.m_GestureSetToCreate.Create(base_gesture, this.m_GesturesToCreate, this.m_Replace);
            this.m_DataToCreateSetTo.GestureCreated -= this.OnGestureCreated;
            this.EndGestureSetCreation();
        }

        /// <summary>
        /// This is the same bookkeeping as for a hand-drawn stroke, so both ways end with the same
        /// count in the info list.
        /// </summary>
        private void OnGestureCreated(Gesture gesture)
        {
            this.m_CreatedGestures[this.m_GesturesCreated] = gesture;
            this.ShowGestureCreated();
        }

        private void ShowGestureCreated()
        {
            // The count is raised before it is shown, so the line reads 1/2 after the first of
            // two.
            this.m_GesturesCreated++;
            this.ShowInfos("Gestures created: " + this.m_GesturesCreated + "/" + this.m_GesturesToCreate, MessageType.Normal);
        }

        private void EndGestureSetCreation()
        {
            // The set is saved before the base window is told, so it is on disk when the mode
            // changes.
            this.m_DataToCreateSetTo.Save();
            this.OnGestureSetCreated();
            this.ShowMessage("Gesture set of '" + this.m_DataToCreateSetTo.Name + "' created", MessageType.Normal);
        }

        /// <summary>
        /// Lists the three gestures whose networks answer nearest to the all-ones target, and
        /// names the nearest when its distance is under its gesture's threshold.
        /// </summary>
        private void Recognize(PointF[] points)
        {
            // Gestures without a network take no part in recognition.
            List<GestureRecognizerData> trained = this.GetTrainedGestures();
            if (trained.Count == 0)
            {
                this.ShowMessage("No trained gesture: train the networks first", MessageType.Normal);
                return;
            }

            Gesture stroke = new Gesture("Stroke", points);
            double[] distances = new double[trained.Count];
            for (int i = 0; i < trained.Count; i++)
            {
                NeuralNetwork net = trained[i].NeuralNetwork;
                // Features are extracted for each network with its own input count, so networks of
                // different layouts can be compared side by side.
                distances[i] = ComputeDistance(net, stroke.ExtractFeatures(net.Inputs));
            }

            int[] nearest = Mathematics.GetLeastThree(distances);
            // The number of lines is capped at the number of trained gestures.
            string[] infos = new string[Math.Min(nearest.Length, trained.Count)];
            for (int i = 0; i < infos.Length; i++)
            {
                GestureRecognizerData data = trained[nearest[i]];
                infos[i] = (i + 1) + ". " + data.Name + ": distance " + distances[nearest[i]].ToString("0.0000") +
                    " (threshold " + data.Gesture.Threshold.ToString("0.0000") + ")";
            }
            this.ShowInfos(infos, MessageType.Normal);

            GestureRecognizerData best = trained[nearest[0]];
            // For a nearest distance of 0.05 under a threshold of 0.08, the status names the
            // gesture. At 0.09 it names the gesture only as nearest, and a distance equal to the
            // threshold is not recognised either.
            if (distances[nearest[0]] < best.Gesture.Threshold)
            {
                this.ShowMessage("Recognised: " + best.Name, MessageType.Normal);
            }
            else
            {
                this.ShowMessage("Not recognised (nearest: " + best.Name + ")", MessageType.Normal);
            }
        }

        #endregion

        #region Networks

        private List<GestureRecognizerData> GetTrainedGestures()
        {
            List<GestureRecognizerData> trained = new List<GestureRecognizerData>();
            foreach (GestureRecognizerData data in this.m_GesturesData.Values)
            {
                if (data.NeuralNetwork != null)
                {
                    trained.Add(data);
                }
            }
            return trained;
        }

        /// <summary>
        /// Features of the first count gestures of the set, or of all when it has fewer.
        /// </summary>
        private static double[][] ExtractFeatures(GestureSet set, int count, int inputs)
        {
            // With a count of 10 and a set of 3 gestures, three rows are made. A count of
            // int.MaxValue takes the whole set.
            double[][] features = new double[Math.Min(count, set.Gestures)][];
            for (int i = 0; i < features.Length; i++)
            {
                features[i] = set[i].ExtractFeatures(inputs);
            }
            return features;
        }

        /// <summary>
        /// Features of up to count gestures of every other gesture's training or test set.
        /// </summary>
        private double[][] ExtractNegatives(GestureRecognizerData data, bool training_sets, int count, int inputs)
        {
            // The array starts empty so Merge can append each other gesture's rows. With no other
            // gestures, the result stays empty.
            double[][] negatives = new double[0][];
            foreach (GestureRecognizerData other in this.m_GesturesData.Values)
            {
                // The reference comparison skips only the gesture being trained or verified.
                if (other != data)
                {
                    // With a count of 10 and three other gestures of 20 each, 30 rows are
                    // gathered. A gesture with fewer than the count gives all it has.
                    negatives = Arrays.Merge(negatives, ExtractFeatures(training_sets ? other.TrainingSet : other.TestSet, count, inputs));
                }
            }
            return negatives;
        }

        /// <summary>
        /// All ones for the examples of a gesture, negated for the examples of the others.
        /// </summary>
        private static double[][] CreateTargets(int count, int outputs, bool positive)
        {
            // For a count of 3 and 2 outputs, this gives three rows of {1, 1}.
            double[][] targets = Arrays.CreateByValue(count, 1.0, outputs);
            if (!positive)
            {
                Mathematics.ComputeNokOutputs(targets);
            }
            return targets;
        }

        /// <summary>
        /// Distance of the network's answer from the all-ones target of its gesture.
        /// </summary>
        private static double ComputeDistance(NeuralNetwork net, double[] features)
        {
            // The target has as many ones as the network has outputs, so the two always match in
            // length.
            double[] output = net.Compute(features);
            return Arrays.ComputeDistance(output, Arrays.CreateByValue(1.0, output.Length));
        }

        /// <summary>
        /// Trains on the worker, so the window keeps painting the chart; the menu waits until it
        /// ends, since the worker reads the gestures.
        /// </summary>
        protected override void OnTrainingStarted()
        {
            // The menu is disabled before the worker starts and enabled again only in
            // Worker_RunWorkerCompleted.
            this.MainMenu.Enabled = false;
            this.OnClear();
            // The layout dialog is built here on the window's thread and handed to the worker,
            // which only reads its counts, layers, biases and functions.
            this.Worker.RunWorkerAsync(new NeuralNetworkSettingsForm(DataFolder));
        }

        /// <summary>
        /// Trains a new network from the saved layout for each gesture that has a training set,
        /// then sets its gesture's threshold and saves it. Progress reports carry the name of the
        /// gesture that starts, each epoch's error and the info lines.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            NeuralNetworkSettingsForm layout = (NeuralNetworkSettingsForm)e.Argument;
            // The list grows over the whole run, and each report sends a copy of all lines so far,
            // since ShowInfos replaces the list.
            List<string> infos = new List<string>();

            foreach (GestureRecognizerData data in this.m_GesturesData.Values)
            {
                // This is reported so that each gesture passed over for lack of a training set
                // shows in the list.
                if (data.TrainingSet.Gestures == 0)
                {
                    infos.Add(data.Name + ": no training set, passed over");
                    this.Worker.ReportProgress(0, infos.ToArray());
                    continue;
                }
                // With TrainUntrainedOnly set, gestures that already hold a network are left as
                // they are and get no line.
                if (Settings.Default.TrainUntrainedOnly && data.NeuralNetwork != null)
                {
                    continue;
                }
                // A string payload tells the window that a new gesture starts, and the window then
                // clears the chart.
                this.Worker.ReportProgress(0, data.Name);

                // A fresh network is built each time, so retraining never continues from the old
                // weights.
                NeuralNetwork net = new NeuralNetwork(layout.InputsCount, layout.Layers, layout.Biases, layout.Functions);
                double[][] positives = ExtractFeatures(data.TrainingSet, data.TrainingSet.Gestures, net.Inputs);
                double[][] inputs = positives;
                // The targets match the positives row for row.
                double[][] outputs = CreateTargets(positives.Length, layout.OutputsCount, true);
                if (Settings.Default.UseNegativeExamples)
                {
                    // The decimal setting is cast to int, and each other gesture gives at most
                    // this many of its training gestures.
                    double[][] negatives = this.ExtractNegatives(data, true, (int)Settings.Default.MaximumNegativesExamples, net.Inputs);
                    // Negatives are appended after the positives, and their targets in the same
                    // order, so inputs and outputs stay aligned.
                    inputs = Arrays.Merge(inputs, negatives);
                    outputs = Arrays.Merge(outputs, CreateTargets(negatives.Length, layout.OutputsCount, false));
                }

                BackPropagationLearning teacher = new BackPropagationLearning(net,
                    (double)Settings.Default.Momentum, (double)Settings.Default.LearningRate, (double)Settings.Default.ErrorLimit);
                // EpochEnded fires on this worker thread, so the handler only forwards the error.
                teacher.EpochEnded += this.Teacher_EpochEnded;
                int epochs;
                // MaximumEpochs caps the run, and epochs receives the count that Train reports.
                double error = teacher.Train(inputs, outputs, (int)Settings.Default.MaximumEpochs, out epochs);

                // The threshold accepts every training example of the gesture.
                double threshold = 0;
                // Only the positives set the threshold, and negatives do not lower it. For
                // example, three examples at 0.12, 0.30 and 0.25 give 0.30.
                foreach (double[] features in positives)
                {
                    threshold = Math.Max(threshold, ComputeDistance(net, features));
                }
                data.Gesture.Threshold = threshold;
                // The network is stored only after training returns. An exception leaves the old
                // network in place and reaches RunWorkerCompleted as e.Error.
                data.NeuralNetwork = net;
                data.Save();

                infos.Add(data.Name + ": error " + error.ToString("0.0000") + " after " + epochs + " epochs, threshold " + threshold.ToString("0.0000"));
                this.Worker.ReportProgress(0, infos.ToArray());
            }
        }

        /// <summary>
        /// The boxed double takes the epoch branch of Worker_ProgressChanged.
        /// </summary>
        private void Teacher_EpochEnded(double error)
        {
            this.Worker.ReportProgress(0, error);
        }

        /// <summary>
        /// Runs on the window's thread, so the chart's errors are only touched here.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The payload type selects the update: a double is an epoch error, a string is a
            // gesture name, and anything else is cast to string[].
            if (e.UserState is double)
            {
                this.OnEpochEnded((double)e.UserState);
            }
            else if (e.UserState is string)
            {
                // Each gesture's training gets a chart of its own.
                this.Clear(false);
                this.ShowMessage("Training '" + e.UserState + "'...", MessageType.Normal);
            }
            else
            {
                this.ShowInfos((string[])e.UserState, MessageType.Normal);
            }
            // Invalidate asks for a repaint so the chart shows the new state.
            this.Invalidate();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // EndTraining comes from the base window and runs before the menu is enabled again.
            this.EndTraining();
            this.MainMenu.Enabled = true;
            // e.Error holds an exception thrown in Worker_DoWork. Gestures saved before the
            // exception keep their new networks.
            this.ShowMessage(e.Error == null ? "Training finished" : "Training failed: " + e.Error.Message, MessageType.Normal);
            // Refresh repaints at once rather than waiting for the next paint.
            this.Refresh();
        }

        /// <summary>
        /// Measures each trained gesture's network on its own test set as positives and on the
        /// other gestures' test sets as negatives.
        /// </summary>
        protected override void OnVerifyingStarted()
        {
            List<PerformanceMonitor> monitors = new List<PerformanceMonitor>();
            List<string> infos = new List<string>();

            foreach (GestureRecognizerData data in this.GetTrainedGestures())
            {
                // Gestures without a test set are skipped and get no line.
                if (data.TestSet.Gestures == 0)
                {
                    continue;
                }
                NeuralNetwork net = data.NeuralNetwork;
                // The targets are sized from the network itself, not from the layout settings.
                int outputs = net.OutputLayer.Neurons;
                double[][] positives = ExtractFeatures(data.TestSet, data.TestSet.Gestures, net.Inputs);
                // int.MaxValue takes every test gesture of every other gesture, whether trained or
                // not.
                double[][] negatives = this.ExtractNegatives(data, false, int.MaxValue, net.Inputs);

                PerformanceMonitor monitor = new PerformanceMonitor(net);
                // The monitor gets the threshold that training set for this gesture.
                monitor.Compute(positives, negatives,
                    CreateTargets(positives.Length, outputs, true), CreateTargets(negatives.Length, outputs, false),
                    data.Gesture.Threshold);
                monitors.Add(monitor);

                infos.Add(data.Name + ": true positives " + monitor.TruePositives + ", false positives " + monitor.FalsePositives +
                    ", false negatives " + monitor.FalseNegatives + ", precision " + monitor.Precision.Value.ToString("0.00") +
                    ", recall " + monitor.Recall.Value.ToString("0.00"));
            }
            // The array is replaced even when empty, so results of an earlier run do not remain.
            this.m_Monitors = monitors.ToArray();

            // This ends the base window's verifying state before the results are shown.
            this.EndVerifying();
            if (infos.Count == 0)
            {
                this.ShowMessage("No trained gesture with a test set to verify", MessageType.Normal);
            }
            else
            {
                this.ShowInfos(infos.ToArray(), MessageType.Normal);
            }
        }

        #endregion
    }
}
