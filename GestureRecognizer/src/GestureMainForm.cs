/*
 * A Windows Forms base window that records right-button mouse drags as point lists, draws them
 * over a grid, and plots per-epoch training error as vertical bars. One mode field decides what
 * input is accepted: training and automatic set creation ignore the mouse, while the other modes
 * record a stroke from right-button press to release. The finished points go to GestureDrawn
 * subscribers and then to the overridable OnGestureDrawn. Public Start, End and Create methods
 * switch the mode and reset shared state such as the error list, the set-creation counters and the
 * target index, while the empty virtual hooks and message methods leave the behaviour to
 * overrides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NeuralNetworks;
using MouseGestures;
using GestureRecognizer.Properties;

namespace GestureRecognizer
{
    public class GestureMainForm : Form
    {
        #region Events

        [Browsable(true), Description("Event inovked on gesture drawn."),
        Category("Event")]
        public event OnGestureDrawnDelegate GestureDrawn
        {
            // Synchronized locks on the instance for each add and remove, so concurrent
            // subscriptions cannot overwrite each other's combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_GestureDrawnHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_GestureDrawnHandler -= value;
            }
        }

        #endregion

        #region Components

        private IContainer components;
        protected System.ComponentModel.BackgroundWorker Worker;

        #endregion

        #region Properties

        [Browsable(true), Category("Behavior"),
        Description("Grid pen color.")]
        public Color GridPenColor
        {
            get
            {
                return this.m_GridPen.Color;
            }
            set
            {
                this.m_GridPen.Color = value;
                // Refresh repaints at once, so the grid shows the new color without waiting for
                // another paint.
                this.Refresh();
            }
        }

        [Browsable(true), Category("Behavior"),
        Description("Grid width.")]
        public int GridWidth
        {
            get
            {
                return this.m_GridWidth;
            }
            set
            {
                // A value of zero makes the integer division in DrawGrid throw
                // DivideByZeroException on the next paint.
                this.m_GridWidth = value;
                this.Refresh();
            }
        }

        [Browsable(true), Category("Behavior"),
        Description("Grid height.")]
        public int GridHeight
        {
            get
            {
                return this.m_GridHeight;
            }
            set
            {
                this.m_GridHeight = value;
                this.Refresh();
            }
        }

        [Browsable(true), Category("Behavior"),
        Description("Gesture color.")]
        public Color GestureColor
        {
            get
            {
                return this.m_GesturePen.Color;
            }
            set
            {
                this.m_GesturePen.Color = value;
                this.Refresh();
            }
        }

        [Browsable(true), Category("Behavior"),
        Description("Gesture thickness.")]
        public decimal GestureThickness
        {
            get
            {
                // The width is stored as a float, so a decimal set here keeps only float precision
                // when read back.
                return (decimal)this.m_GesturePen.Width;
            }
            set
            {
                // This changes the existing pen in place, as GestureColor does, so each keeps the
                // other's setting.
                this.m_GesturePen.Width = (float)value;
                this.Refresh();
            }
        }

        [Browsable(true), Category("Behavior"),
        Description("Points color.")]
        public Color PointsColor
        {
            get
            {
                return this.m_PointsBrush.Color;
            }
            set
            {
                this.m_PointsBrush.Color = value;
                this.Refresh();
            }
        }

        

        #endregion

        #region Protected

        /// <summary>
        /// Appends one epoch's error and keeps a running maximum and minimum, and the first epoch
        /// replaces the -1 values set by StartTraining. For example, errors 0.8, 0.5, 0.9 leave max
        /// 0.9 and min 0.5. DrawGraph scales every bar by the maximum.
        /// </summary>
        protected void OnEpochEnded(double error)
        {
            this.m_Errors.Add(error);
            if (this.m_Errors.Count == 1)
            {
                this.m_MaxError = error;
                this.m_MinError = error;
            }
            else
            {
                this.m_MaxError = Math.Max(this.m_MaxError, error);
                this.m_MinError = Math.Min(this.m_MinError, error);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // While training or auto-creating a set, mouse input is ignored, so the stroke list
            // stays unchanged during those modes.
            if (this.m_Action != ActionMode.Training && this.m_Action != ActionMode.AutoCreatingTrainingSet)
            {
                if (e.Button == MouseButtons.Right)
                {
                    // During manual set creation, Clear(false) skips the OnClear hook, so starting
                    // a new stroke resets only the points and errors.
                    if (this.m_Action == ActionMode.ManualCreatingGestureSet)
                    {
                        this.Clear(false);
                    }
                    else
                    {
                        this.Clear();
                    }
                    // Only the right button sets Recording, and OnMouseMove appends points only
                    // while this flag is set.
                    this.m_MouseAction = MouseActionType.Recording;
                    this.Refresh();
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.m_Action != ActionMode.Training && this.m_Action != ActionMode.AutoCreatingTrainingSet)
            {
                if (e.Button == MouseButtons.Right)
                {
                    this.m_MouseAction = MouseActionType.None;
                    // One snapshot array goes to both the event subscribers and OnGestureDrawn.
                    // The repaint between them happens after the flag returns to None, so the
                    // point dots are shown.
                    PointF[] points = this.m_Points.ToArray();
                    if (this.m_GestureDrawnHandler != null)
                    {
                        m_GestureDrawnHandler(points);
                    }
                    this.Refresh();
                    this.OnGestureDrawn(points);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.m_Action != ActionMode.Training && this.m_Action != ActionMode.AutoCreatingTrainingSet)
            {
                if (this.m_MouseAction == MouseActionType.Recording)
                {
                    // Every move event adds a point with no de-duplication, so the number of
                    // points depends on how many move events arrive. Each point also triggers a
                    // full repaint.
                    this.m_Points.Add(e.Location);
                    this.ShowMessage("Drawn points: " + this.m_Points.Count, MessageType.Normal);
                    this.Refresh();
                }
            }
        }

        protected virtual void OnGestureDrawn(PointF[] points)
        {

        }

        protected void OnGestureSetCreated()
        {
            // Returns to the mode in which right-button strokes are recorded.
            this.m_Action = ActionMode.Acquiring;
        }

        protected virtual void OnAutoCreatingGestureSet()
        {

        }

        protected virtual void OnVerifyingStarted()
        {

        }

        protected virtual void OnTrainingStarted()
        {

        }

        protected virtual void OnManualCreatingGestureSet()
        {

        }

        #endregion

        #region Enums

        public enum MouseActionType
        {
            None = 0x0,
            Recording = 0x1,
        }

        /// <summary>
        /// Mouse recording works in every mode except Training and AutoCreatingTrainingSet, and the
        /// error graph is drawn only in Training.
        /// </summary>
        public enum ActionMode
        {
            Acquiring = 0x0,
            Training = 0x1,
            Recording = 0x2,
            AutoCreatingTrainingSet = 0x3,
            ManualCreatingGestureSet = 0x4,
            Verifing = 0x5,
        }

        #endregion

        #region Private

        private ActionMode m_Action;
        private MouseActionType m_MouseAction;
        private List<PointF> m_Points;
        private Pen m_GesturePen;
        private SolidBrush m_PointsBrush;
        private Pen m_GridPen;
        private int m_GridWidth;
        private int m_GridHeight;
        private OnGestureDrawnDelegate m_GestureDrawnHandler;
        #endregion

        #region Init & Dispose & Rais-Prop

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Releases the pen, brush and grid pen built in the constructor. These are not in
            // components, so they must be disposed here.
            if (disposing)
            {
                this.m_GesturePen.Dispose();
                this.m_PointsBrush.Dispose();
                this.m_GridPen.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Worker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // Worker
            // 
            this.Worker.WorkerReportsProgress = true;
            // 
            // GestureMainForm
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "GestureMainForm";
            this.ResumeLayout(false);

        }

        public GestureMainForm()
        {
            // Every mouse move calls Refresh, so painting is done by user code in one
            // double-buffered pass to avoid flicker.
            this.SetStyle(
            ControlStyles.UserPaint |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer,
            true);
            this.DoubleBuffered = true;
            this.InitializeComponent();
            this.m_GesturePen = new Pen(Color.Red, 1.0f);
            this.m_PointsBrush = new SolidBrush(Color.Blue);
            this.m_GridPen = new Pen(Color.LightGray, 1.0f);
            this.m_GridWidth = 20;
            this.m_GridHeight = 20;
            this.m_Points = new List<PointF>();
            this.m_MouseAction = MouseActionType.None;
            // The -1 values for the error extremes and the index mean that nothing has been set
            // yet. Replace starts as true.
            this.m_Action = ActionMode.Acquiring;
            this.m_GesturesData = new Dictionary<string, GestureRecognizerData>();
            this.m_GesturesToCreate = 0;
            this.m_GesturesCreated = 0;
            // The epoch limit from settings sets the graph's horizontal scale. StartTraining reads
            // it again, so a changed setting applies to the next run.
            this.m_MaxErrors = (int)Settings.Default.MaximumEpochs;
            this.m_MaxError = -1;
            this.m_MinError = -1;
            this.m_Errors = new List<double>();
            this.m_Index = -1;
            this.m_Replace = true;
        }

        #endregion

        #region Paint

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The grid is drawn first, then the stroke and then the graph, so each layer paints
            // over the one before.
            this.DrawGrid(e.Graphics);
            this.DrawPoints(e.Graphics);
            this.DrawGraph(e.Graphics);
        }

        private void DrawGraph(Graphics g)
        {
            if (this.m_Action == ActionMode.Training)
            {
                float inc = 0;
                // Bars are spread across the width minus 20 pixels. For example, at width 292 the
                // usable width is 272, so 1000 epochs give a spacing of 0.272 pixels, while 100
                // epochs, which fit, use a spacing of 1 pixel.
                if (this.m_MaxErrors > this.ClientSize.Width - 20)
                {
                    inc = (this.ClientSize.Width - 20) / (float)this.m_MaxErrors;
                }
                else
                {
                    inc = 1;
                }
                // The baseline sits 30 pixels above the bottom edge.
                float y0 = this.ClientSize.Height - 30;
                float y1;
                for (int i = 0; i < this.m_Errors.Count; i++)
                {
                    // A bar for the maximum error reaches y = 120. For example, at height 266 the
                    // baseline is 236, and an error half the maximum ends at 236 - 116 * 0.5 =
                    // 178.
                    y1 = y0 - (y0 - 120) * (float)(this.m_Errors[i] / this.m_MaxError);
                    g.DrawLine(this.m_GesturePen, i * inc, y0, i * inc, y1);
                }
            }
        }

        private void DrawGrid(Graphics g)
        {
            int lines;
            float x;

            // Integer division counts whole cells. For example, width 292 with cell width 20 gives
            // 14 vertical lines at x = 20 to 280.
            lines = this.ClientSize.Width / this.m_GridWidth;
            for (int i = 1; i <= lines; i++)
            {
                x = this.m_GridWidth * i;
                g.DrawLine(this.m_GridPen, x, 0.0f, x, this.ClientSize.Height);
            }

            lines = this.ClientSize.Height / this.m_GridHeight;
            for (int i = 1; i <= lines; i++)
            {
                // Here x holds the y position of each horizontal line.
                x = this.m_GridHeight * i;
                g.DrawLine(this.m_GridPen, 0.0f, x, this.ClientSize.Width, x);
            }
        }

        private void DrawPoints(Graphics g)
        {
            // DrawLines needs at least two points, so an empty or single-point stroke draws
            // nothing.
            if (this.m_Points.Count < 2)
            {
                return;
            }
            PointF[] points = new PointF[m_Points.Count];
            this.m_Points.CopyTo(points, 0);
            g.DrawLines(this.m_GesturePen, points);
            // Point dots appear only once the stroke is finished, not while it is being drawn.
            if (this.m_MouseAction == MouseActionType.None)
            {
                foreach (PointF p in points)
                {
                    g.FillRectangle(m_PointsBrush, p.X - 1, p.Y - 1, 2, 2);
                }
            }
        }

        #endregion

        #region Clear

        public void Clear(bool propagate)
        {
            // New list instances replace the old ones, so any arrays already taken with ToArray
            // are unaffected.
            this.m_Points = new List<PointF>();
            this.m_Errors = new List<double>();
            if (propagate)
            {
                // Only the propagating call reaches the OnClear hook. Clear() always propagates.
                this.OnClear();
            }
            this.Refresh();
        }

        public void Clear()
        {
            this.Clear(true);
        }

        public virtual void OnClear()
        {

        }

        #endregion

        #region HandlingGestureSets

        /// <summary>
        /// m_MaxErrors is the epoch limit used for the graph's x scale. m_MaxError and m_MinError
        /// hold the error extremes, with -1 meaning no epoch yet.
        /// </summary>
        protected int m_MaxErrors;
        protected double m_MaxError;
        protected double m_MinError;
        protected List<double> m_Errors;
        protected Gesture[] m_CreatedGestures;
        /// <summary>
        /// These are set-creation counters for the target and the progress, and m_CreatedGestures
        /// is sized to the target when a set is started.
        /// </summary>
        protected int m_GesturesToCreate;
        protected int m_GesturesCreated;
        protected GestureRecognizerData m_DataToCreateSetTo;
        protected GestureSet m_GestureSetToCreate;
        protected Dictionary<string, GestureRecognizerData> m_GesturesData;
        protected PerformanceMonitor[] m_Monitors;
        protected int m_Index;
        protected bool m_Replace;

        public Dictionary<string, GestureRecognizerData> GesturesData
        {
            get { return this.m_GesturesData; }
        }

        #endregion

        #region Methods

        public void OnNewGestureCreate()
        {
            this.ShowMessage("Creating new gesture...", MessageType.Normal);
            this.m_Action = ActionMode.Recording;
        }

        public void OnNewGestureCreated()
        {
            this.m_Action = ActionMode.Acquiring;
        }

        public void AutoCreateGestureSet(GestureRecognizerData data, GestureSet set, int how_many, int index, bool replace)
        {
            // The counter text starts at zero of how_many. A negative how_many makes the array
            // allocation below throw OverflowException, but only after the mode and target fields
            // have already changed.
            this.ShowInfos("Gestures created: 0/" + how_many, MessageType.Normal);
            this.ShowMessage("Creating gesture set...", MessageType.Normal);
            this.m_DataToCreateSetTo = data;
            this.m_GestureSetToCreate = set;
            this.m_GesturesToCreate = how_many;
            this.m_GesturesCreated = 0;
            // This mode blocks mouse input before the hook runs.
            this.m_Action = ActionMode.AutoCreatingTrainingSet;
            this.m_CreatedGestures = new Gesture[how_many];
            this.m_Index = index;
            this.m_Replace = replace;
            // The hook runs last, after all creation state is in place.
            this.OnAutoCreatingGestureSet();
        }

        public void StartVerifying()
        {
            this.ShowMessage("Verifying...", MessageType.Normal);
            this.m_Action = ActionMode.Verifing;
        }

        public void EndVerifying()
        {
            this.ShowMessage("Ready", MessageType.Normal);
            this.m_Action = ActionMode.Acquiring;
            // Clear() here also calls OnClear, and the mode is set back to Acquiring before that
            // happens.
            this.Clear();
        }

        public void StartTraining()
        {
            // Resets the graph state for a new run but leaves the drawn points. Training mode
            // blocks the mouse and turns on DrawGraph.
            this.m_MaxErrors = (int)Settings.Default.MaximumEpochs;
            this.m_MaxError = -1;
            this.m_MinError = -1;
            this.m_Errors = new List<double>();
            this.m_Action = ActionMode.Training;
        }

        public void EndTraining()
        {
            // The collected errors are kept, but DrawGraph stops drawing them once the mode leaves
            // Training.
            this.m_Action = ActionMode.Acquiring;
        }

        public void ManualCreateGestureSet(GestureRecognizerData data, GestureSet set, int how_many, int index, bool replace)
        {
            this.ShowMessage("Creating gesture set...", MessageType.Normal);
            this.ShowInfos("Gestures created: 0/" + how_many, MessageType.Normal);
            this.m_DataToCreateSetTo = data;
            this.m_GestureSetToCreate = set;
            this.m_GesturesToCreate = how_many;
            this.m_GesturesCreated = 0;
            // Unlike automatic creation, this mode accepts strokes, and each new right-button
            // press clears without calling OnClear.
            this.m_Action = ActionMode.ManualCreatingGestureSet;
            this.m_CreatedGestures = new Gesture[how_many];
            this.m_Index = index;
            this.m_Replace = replace;
            this.OnManualCreatingGestureSet();
        }

        #endregion

        /// <summary>
        /// Does nothing in this class. It receives status text, including the point count on every
        /// mouse move.
        /// </summary>
        public virtual void ShowMessage(string message, MessageType type)
        {
            
        }

        public virtual void ShowInfos(string[] messages, MessageType type)
        {

        }

        public virtual void ShowInfos(string messages, MessageType type)
        {

        }

        public ActionMode Action
        {
            // The property is read-only, and the mode changes only through the class's own methods
            // and mouse-independent calls.
            get { return this.m_Action; }
        }
    }
}
