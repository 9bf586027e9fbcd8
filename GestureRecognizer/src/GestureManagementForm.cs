/*
 * Lists the gestures held in the main form's GesturesData dictionary, previews the selected one,
 * and lets the user remove it or open the editor for one of its two example sets. The list items
 * are the dictionary keys, and each lookup casts SelectedItem back to string to index by it. The
 * set buttons store the chosen set in m_GestureSet and close with DialogResult.Yes. OnClosing then
 * shows GestureSetCreationForm for that set, and cancels the close unless that dialog returns OK.
 * The create button closes with OK, which OnClosing passes through untouched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MouseGestures;

namespace GestureRecognizer
{
	public class GestureManagementForm : System.Windows.Forms.Form
	{
		private GestureMainForm m_MainForm;
		/// <summary>
		/// Written by the set buttons just before Close and read only by OnClosing.
		/// </summary>
		private GestureSet m_GestureSet;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button CreateTrainingSetButton;
		private System.Windows.Forms.Button CreateGestureButton;
		private System.Windows.Forms.GroupBox GesturePreviewGroup;
		private System.Windows.Forms.Button RemoveGestureButton;
		private System.Windows.Forms.GroupBox KnownGesturesGroup;
		private System.Windows.Forms.ListBox KnownGesturesList;
		private GestureRecognizer.GesturePanel GesturePreviewPanel;
		private System.Windows.Forms.Label TrainingSetCountLabel;
		private System.Windows.Forms.Button CreateTestSetButton;
		private System.Windows.Forms.Label TestSetCountLabel;

        public GestureManagementForm(GestureMainForm main_form)
		{
			InitializeComponent();
			m_MainForm = main_form;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			TrainingSetCountLabel.Text = "TS Count:";
			TestSetCountLabel.Text = "VS Count: ";
			GesturePreviewPanel.BaseColor = Color.Gray;
			// Nothing is selected after the list is rebuilt, so the preview starts empty and grey.
			GesturePreviewPanel.Points = null;
			KnownGesturesList.Items.Clear();

			// The list is Sorted, so display order is alphabetical rather than the dictionary's
			// enumeration order.
			foreach (GestureRecognizerData data in m_MainForm.GesturesData.Values)
			{
				KnownGesturesList.Items.Add(data.Name);
			}
		}

		private void CreateGestureButton_Click(object sender, System.EventArgs e)
		{
			// OnClosing only acts on Yes, so this closes directly and returns OK to whoever showed
			// the form.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		private void CreateTrainingSetButton_Click(object sender, System.EventArgs e)
		{
            // A selection is required because OnClosing looks the gesture up by SelectedItem. The
            // set is chosen first, since Mono runs OnClosing as soon as DialogResult is set.
            if (KnownGesturesList.SelectedIndex != -1)
            {
                m_GestureSet = m_MainForm.GesturesData[(string)KnownGesturesList.SelectedItem].TrainingSet;
                DialogResult = DialogResult.Yes;
                Close();
            }
		}
        /// <summary>
        /// Same flow as the training-set button, but hands OnClosing the gesture's TestSet.
        /// </summary>
        private void CreateTestSetButton_Click(object sender, System.EventArgs e)
        {
            if (KnownGesturesList.SelectedIndex != -1)
            {
                m_GestureSet = m_MainForm.GesturesData[(string)KnownGesturesList.SelectedItem].TestSet;
                DialogResult = DialogResult.Yes;
                Close();
            }
        }
		private void RemoveGestureButton_Click(object sender, System.EventArgs e)
		{
			if (KnownGesturesList.SelectedIndex != -1)
			{
				int		index = KnownGesturesList.SelectedIndex;
				string	name = (string)KnownGesturesList.SelectedItem;

				// Clearing the selection first runs the selection handler's empty branch, which
				// greys the preview and disables the buttons before the entry leaves the
				// dictionary and the list.
				KnownGesturesList.SelectedIndex = -1;

				// The data object is kept so that its files can still be removed after the
				// dictionary entry is gone.
				GestureRecognizerData data	= m_MainForm.GesturesData[name];

				m_MainForm.GesturesData.Remove(name);
				// Uses the saved index, because SelectedIndex is now -1.
				KnownGesturesList.Items.RemoveAt(index);

				if (MessageBox.Show(
						"You have exclued from current session '" + name + "' gesture.\n" +
						"Do you want to remove files also?",
						"Remove files?",
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question) 
					== DialogResult.Yes)
				{
					// If the user answers No, the gesture is only dropped from the in-memory
					// dictionary.
					data.Remove();
				}
			}
		}
		/// <summary>
		/// The colour shows how far the gesture has progressed: red with no training examples,
		/// orange with training but no test examples, blue with both but no network, and green with
		/// all three. For example, 5 training and 0 test examples gives orange.
		/// </summary>
		private void KnownGesturesList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (KnownGesturesList.SelectedIndex != -1)
			{
				GesturePreviewPanel.Gesture = m_MainForm.GesturesData[(string)KnownGesturesList.SelectedItem].Gesture;
				if (m_MainForm.GesturesData[GesturePreviewPanel.Gesture.Name].TrainingSet.Gestures > 0)
				{
					if (m_MainForm.GesturesData[GesturePreviewPanel.Gesture.Name].TestSet.Gestures > 0)
					{
						if (m_MainForm.GesturesData[GesturePreviewPanel.Gesture.Name].NeuralNetwork != null)
						{
							GesturePreviewPanel.BaseColor = Color.Green;
						}
						else
						{
							GesturePreviewPanel.BaseColor = Color.Blue;
						}
					}
					else
					{
						GesturePreviewPanel.BaseColor = Color.Orange;
					}
				}
				else
				{
					GesturePreviewPanel.BaseColor = Color.Red;
				}
				TrainingSetCountLabel.Text = "TS Count: " + m_MainForm.GesturesData[GesturePreviewPanel.Gesture.Name].TrainingSet.Gestures.ToString();
				TestSetCountLabel.Text = "VS Count: " + m_MainForm.GesturesData[GesturePreviewPanel.Gesture.Name].TestSet.Gestures.ToString();
				RemoveGestureButton.Enabled = true;
				CreateTrainingSetButton.Enabled = true;
                CreateTestSetButton.Enabled = true;
			}
			else
			{
				// With no selection, the buttons that need a gesture are disabled, so their
				// handlers' -1 checks rarely matter.
				GesturePreviewPanel.BaseColor = Color.Gray;
				GesturePreviewPanel.Gesture = null;
				RemoveGestureButton.Enabled = false;
				CreateTrainingSetButton.Enabled = false;
                CreateTestSetButton.Enabled = false;
			}
		}

		/// <summary>
		/// Only the set buttons produce Yes, and they do so while an item is selected, which the
		/// lookup below relies on. If the creation dialog returns anything but OK, e.Cancel keeps
		/// this form open. In both outcomes the selection is reset, so the user must pick a gesture
		/// again.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (DialogResult == DialogResult.Yes)
			{
				GestureRecognizerData data = m_MainForm.GesturesData[(string)KnownGesturesList.SelectedItem];
				GestureSetCreationForm form = new GestureSetCreationForm(m_MainForm, data, m_GestureSet);

				form.ShowDialog();
				if (form.DialogResult != DialogResult.OK)
				{
					e.Cancel = true;
				}
				// A form shown with ShowDialog is not disposed when it closes, so it is released
				// here.
				form.Dispose();
				KnownGesturesList.SelectedIndex = -1;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CreateTrainingSetButton = new System.Windows.Forms.Button();
			this.CreateGestureButton = new System.Windows.Forms.Button();
			this.GesturePreviewGroup = new System.Windows.Forms.GroupBox();
			this.TestSetCountLabel = new System.Windows.Forms.Label();
			this.TrainingSetCountLabel = new System.Windows.Forms.Label();
			this.GesturePreviewPanel = new GestureRecognizer.GesturePanel();
			this.RemoveGestureButton = new System.Windows.Forms.Button();
			this.KnownGesturesGroup = new System.Windows.Forms.GroupBox();
			this.KnownGesturesList = new System.Windows.Forms.ListBox();
			this.CreateTestSetButton = new System.Windows.Forms.Button();
			this.GesturePreviewGroup.SuspendLayout();
			this.KnownGesturesGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// CreateTrainingSetButton
			// 
			this.CreateTrainingSetButton.Enabled = false;
			this.CreateTrainingSetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CreateTrainingSetButton.Location = new System.Drawing.Point(220, 230);
			this.CreateTrainingSetButton.Name = "CreateTrainingSetButton";
			this.CreateTrainingSetButton.Size = new System.Drawing.Size(120, 24);
			this.CreateTrainingSetButton.TabIndex = 2;
			this.CreateTrainingSetButton.Text = "Create &training set";
			this.CreateTrainingSetButton.Click += new System.EventHandler(this.CreateTrainingSetButton_Click);
			// 
			// CreateGestureButton
			// 
			this.CreateGestureButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CreateGestureButton.Location = new System.Drawing.Point(220, 205);
			this.CreateGestureButton.Name = "CreateGestureButton";
			this.CreateGestureButton.Size = new System.Drawing.Size(120, 24);
			this.CreateGestureButton.TabIndex = 1;
			this.CreateGestureButton.Text = "Create &gesture";
			this.CreateGestureButton.Click += new System.EventHandler(this.CreateGestureButton_Click);
			// 
			// GesturePreviewGroup
			// 
			this.GesturePreviewGroup.Controls.Add(this.TestSetCountLabel);
			this.GesturePreviewGroup.Controls.Add(this.TrainingSetCountLabel);
			this.GesturePreviewGroup.Controls.Add(this.GesturePreviewPanel);
			this.GesturePreviewGroup.Location = new System.Drawing.Point(220, 12);
			this.GesturePreviewGroup.Name = "GesturePreviewGroup";
			this.GesturePreviewGroup.Size = new System.Drawing.Size(120, 187);
			this.GesturePreviewGroup.TabIndex = 10;
			this.GesturePreviewGroup.TabStop = false;
			this.GesturePreviewGroup.Text = "Gesture preview:";
			// 
			// TestSetCountLabel
			// 
			this.TestSetCountLabel.AutoSize = true;
			this.TestSetCountLabel.Location = new System.Drawing.Point(8, 161);
			this.TestSetCountLabel.Name = "TestSetCountLabel";
			this.TestSetCountLabel.Size = new System.Drawing.Size(55, 13);
			this.TestSetCountLabel.TabIndex = 12;
			this.TestSetCountLabel.Text = "VS Count:";
			// 
			// TrainingSetCountLabel
			// 
			this.TrainingSetCountLabel.AutoSize = true;
			this.TrainingSetCountLabel.Location = new System.Drawing.Point(8, 133);
			this.TrainingSetCountLabel.Name = "TrainingSetCountLabel";
			this.TrainingSetCountLabel.Size = new System.Drawing.Size(55, 13);
			this.TrainingSetCountLabel.TabIndex = 11;
			this.TrainingSetCountLabel.Text = "TS Count:";
			// 
			// GesturePreviewPanel
			// 
			this.GesturePreviewPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(100)), ((System.Byte)(211)), ((System.Byte)(211)), ((System.Byte)(211)));
			this.GesturePreviewPanel.BaseColor = System.Drawing.Color.LightGray;
			this.GesturePreviewPanel.EndColor = System.Drawing.Color.Red;
			this.GesturePreviewPanel.Gesture = null;
			this.GesturePreviewPanel.Location = new System.Drawing.Point(11, 19);
			this.GesturePreviewPanel.Name = "GesturePreviewPanel";
			this.GesturePreviewPanel.Points = new System.Drawing.PointF[0];
			this.GesturePreviewPanel.Size = new System.Drawing.Size(100, 100);
			this.GesturePreviewPanel.StandardColor = System.Drawing.Color.Black;
			this.GesturePreviewPanel.StartColor = System.Drawing.Color.Green;
			this.GesturePreviewPanel.TabIndex = 0;
			this.GesturePreviewPanel.Transparency = ((System.Byte)(100));
			// 
			// RemoveGestureButton
			// 
			this.RemoveGestureButton.Enabled = false;
			this.RemoveGestureButton.Location = new System.Drawing.Point(220, 280);
			this.RemoveGestureButton.Name = "RemoveGestureButton";
			this.RemoveGestureButton.Size = new System.Drawing.Size(120, 24);
			this.RemoveGestureButton.TabIndex = 3;
			this.RemoveGestureButton.Text = "&Remove gesture";
			this.RemoveGestureButton.Click += new System.EventHandler(this.RemoveGestureButton_Click);
			// 
			// KnownGesturesGroup
			// 
			this.KnownGesturesGroup.Controls.Add(this.KnownGesturesList);
			this.KnownGesturesGroup.Location = new System.Drawing.Point(12, 12);
			this.KnownGesturesGroup.Name = "KnownGesturesGroup";
			this.KnownGesturesGroup.Size = new System.Drawing.Size(200, 292);
			this.KnownGesturesGroup.TabIndex = 6;
			this.KnownGesturesGroup.TabStop = false;
			this.KnownGesturesGroup.Text = "Known gestures:";
			// 
			// KnownGesturesList
			// 
			this.KnownGesturesList.DisplayMember = "string";
			this.KnownGesturesList.Location = new System.Drawing.Point(8, 24);
			this.KnownGesturesList.Name = "KnownGesturesList";
			this.KnownGesturesList.Size = new System.Drawing.Size(184, 251);
			this.KnownGesturesList.Sorted = true;
			this.KnownGesturesList.TabIndex = 0;
			this.KnownGesturesList.ValueMember = "string";
			this.KnownGesturesList.SelectedIndexChanged += new System.EventHandler(this.KnownGesturesList_SelectedIndexChanged);
			// 
			// CreateTestSetButton
			// 
			this.CreateTestSetButton.Enabled = false;
			this.CreateTestSetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CreateTestSetButton.Location = new System.Drawing.Point(221, 255);
			this.CreateTestSetButton.Name = "CreateTestSetButton";
			this.CreateTestSetButton.Size = new System.Drawing.Size(120, 24);
			this.CreateTestSetButton.TabIndex = 11;
			this.CreateTestSetButton.Text = "Create t&est set";
			this.CreateTestSetButton.Click += new System.EventHandler(this.CreateTestSetButton_Click);
			// 
			// GestureManagementForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(353, 316);
			this.Controls.Add(this.CreateTestSetButton);
			this.Controls.Add(this.CreateTrainingSetButton);
			this.Controls.Add(this.CreateGestureButton);
			this.Controls.Add(this.GesturePreviewGroup);
			this.Controls.Add(this.RemoveGestureButton);
			this.Controls.Add(this.KnownGesturesGroup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "GestureManagementForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Gesture management";
			this.GesturePreviewGroup.ResumeLayout(false);
			this.GesturePreviewGroup.PerformLayout();
			this.KnownGesturesGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
