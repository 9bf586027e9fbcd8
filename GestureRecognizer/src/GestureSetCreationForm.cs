/*
 * Shows a dialog that collects options for adding gestures to a gesture set. When the dialog
 * closes with OK, it passes the count, base gesture index and clear flag to the main form's auto
 * or manual creation method. The combo box lists the data's own gesture first, then each gesture
 * in the set. Choosing an entry draws that gesture in the preview panel. The count and clear
 * options are bound to application settings.
 */
using System;
using System.Windows.Forms;
using MouseGestures;

namespace GestureRecognizer
{
	public class GestureSetCreationForm : Form
	{
		private System.ComponentModel.IContainer components;

		private GroupBox GestureSetGroup;
		private NumericUpDown GesturesToCreateNumericUpDown;
		private RadioButton AutoCreationRadioButton;
		private RadioButton ManualCreationRadioButton;
		private Button CreateGestureSetButton;

		private GestureMainForm m_MainForm;
		private GestureRecognizerData m_Data;
		private GestureSet m_GestureSet;
		private Label TrainingSetToCreateLabel;
		private CheckBox ClearGestureSetCheckBox;
		private ComboBox BaseGestureComboBox;
		private GroupBox BaseGestureGroupBox;
		private GesturePanel BaseGesturePanel;

		public int BaseGestureIndex
		{
			get
			{
				// Item 0 is the data's own gesture, so it maps to -1, and item i+1 maps to set
				// gesture i. For example, selected item 2 gives set gesture 1.
				return this.BaseGestureComboBox.SelectedIndex - 1;
			}
		}
		public bool ClearGestureSet
		{
			get
			{
				return this.ClearGestureSetCheckBox.Checked;
			}
		}

		public GestureSetCreationForm(GestureMainForm main_form, GestureRecognizerData data, GestureSet set)
		{
			InitializeComponent();

			this.m_MainForm = main_form;
			this.m_Data = data;
			this.m_GestureSet = set;

			// add base gesture
			this.BaseGestureComboBox.Items.Add(data.Gesture.Name);

			// add templates
			for (int i = 0; i < this.m_GestureSet.Gestures; ++i)
			{
				this.BaseGestureComboBox.Items.Add(this.m_GestureSet[i].Name);
			}

			// select the first (base) gesture
			this.BaseGestureComboBox.SelectedIndex = 0;
		}

		private void CreateGestureSetButton_Click(object sender, EventArgs e)
		{
			// OnClosed only starts creation when DialogResult is OK, so closing the window any
			// other way adds nothing.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				// Both creation paths get the same arguments, including the base index, even in
				// manual mode where the combo box is disabled.
				if (this.AutoCreationRadioButton.Checked)
				{
					this.m_MainForm.AutoCreateGestureSet(
						this.m_Data, this.m_GestureSet,
						(int)this.GesturesToCreateNumericUpDown.Value,
						this.BaseGestureIndex,
						this.ClearGestureSetCheckBox.Checked);
				}
				else
				{
					this.m_MainForm.ManualCreateGestureSet(
						this.m_Data, this.m_GestureSet,
						(int)this.GesturesToCreateNumericUpDown.Value,
						this.BaseGestureIndex,
						this.ClearGestureSetCheckBox.Checked);
				}
			}
		}

		private void AutoCreationRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (this.AutoCreationRadioButton.Checked)
			{
				this.BaseGestureComboBox.Enabled = true;
			}
			else
			{
				this.BaseGestureComboBox.Enabled = false;
				// Clears only the preview; the combo box keeps its selection.
				this.BaseGesturePanel.Points = null;
			}
		}

		private void BaseGestureComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.BaseGestureComboBox.SelectedIndex != -1)
			{
				// Index 0 cannot go through BaseGestureIndex, because -1 is not a set position.
				this.BaseGesturePanel.Gesture = this.BaseGestureComboBox.SelectedIndex == 0 ?
					this.m_Data.Gesture :
					this.m_GestureSet[this.BaseGestureIndex];
			}
			else
			{
				this.BaseGesturePanel.Points = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.GestureSetGroup = new System.Windows.Forms.GroupBox();
			this.ClearGestureSetCheckBox = new System.Windows.Forms.CheckBox();
			this.TrainingSetToCreateLabel = new System.Windows.Forms.Label();
			this.GesturesToCreateNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.AutoCreationRadioButton = new System.Windows.Forms.RadioButton();
			this.ManualCreationRadioButton = new System.Windows.Forms.RadioButton();
			this.BaseGestureComboBox = new System.Windows.Forms.ComboBox();
			this.CreateGestureSetButton = new System.Windows.Forms.Button();
			this.BaseGestureGroupBox = new System.Windows.Forms.GroupBox();
			this.BaseGesturePanel = new GestureRecognizer.GesturePanel();
			this.GestureSetGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.GesturesToCreateNumericUpDown)).BeginInit();
			this.BaseGestureGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// GestureSetGroup
			// 
			this.GestureSetGroup.Controls.Add(this.BaseGestureComboBox);
			this.GestureSetGroup.Controls.Add(this.ClearGestureSetCheckBox);
			this.GestureSetGroup.Controls.Add(this.TrainingSetToCreateLabel);
			this.GestureSetGroup.Controls.Add(this.GesturesToCreateNumericUpDown);
			this.GestureSetGroup.Controls.Add(this.AutoCreationRadioButton);
			this.GestureSetGroup.Controls.Add(this.ManualCreationRadioButton);
			this.GestureSetGroup.Location = new System.Drawing.Point(12, 12);
			this.GestureSetGroup.Name = "GestureSetGroup";
			this.GestureSetGroup.Size = new System.Drawing.Size(244, 177);
			this.GestureSetGroup.TabIndex = 6;
			this.GestureSetGroup.TabStop = false;
			this.GestureSetGroup.Text = "Creation";
			// 
			// ClearGestureSetCheckBox
			// 
			this.ClearGestureSetCheckBox.AutoSize = true;
			this.ClearGestureSetCheckBox.Checked = global::GestureRecognizer.Properties.Settings.Default.ClearPatterns;
            this.ClearGestureSetCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::GestureRecognizer.Properties.Settings.Default, "ClearPatterns", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.ClearGestureSetCheckBox.Location = new System.Drawing.Point(6, 142);
			this.ClearGestureSetCheckBox.Name = "ClearGestureSetCheckBox";
			this.ClearGestureSetCheckBox.Size = new System.Drawing.Size(141, 17);
			this.ClearGestureSetCheckBox.TabIndex = 5;
			this.ClearGestureSetCheckBox.Text = "Clear current gesture set";
			this.ClearGestureSetCheckBox.UseVisualStyleBackColor = true;
			// 
			// TrainingSetToCreateLabel
			// 
			this.TrainingSetToCreateLabel.AutoSize = true;
			this.TrainingSetToCreateLabel.Location = new System.Drawing.Point(2, 122);
			this.TrainingSetToCreateLabel.Name = "TrainingSetToCreateLabel";
			this.TrainingSetToCreateLabel.Size = new System.Drawing.Size(141, 13);
			this.TrainingSetToCreateLabel.TabIndex = 4;
			this.TrainingSetToCreateLabel.Text = "Gestures to create (patterns)";
			// 
			// GesturesToCreateNumericUpDown
			// 
            this.GesturesToCreateNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::GestureRecognizer.Properties.Settings.Default, "PatternsToCreate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.GesturesToCreateNumericUpDown.Location = new System.Drawing.Point(167, 120);
			this.GesturesToCreateNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.GesturesToCreateNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.GesturesToCreateNumericUpDown.Name = "GesturesToCreateNumericUpDown";
			this.GesturesToCreateNumericUpDown.Size = new System.Drawing.Size(68, 20);
			this.GesturesToCreateNumericUpDown.TabIndex = 2;
			this.GesturesToCreateNumericUpDown.Value = global::GestureRecognizer.Properties.Settings.Default.PatternsToCreate;
			// 
			// AutoCreationRadioButton
			// 
			this.AutoCreationRadioButton.AutoSize = true;
			this.AutoCreationRadioButton.Checked = true;
			this.AutoCreationRadioButton.Location = new System.Drawing.Point(6, 19);
			this.AutoCreationRadioButton.Name = "AutoCreationRadioButton";
			this.AutoCreationRadioButton.Size = new System.Drawing.Size(143, 17);
			this.AutoCreationRadioButton.TabIndex = 0;
			this.AutoCreationRadioButton.TabStop = true;
			this.AutoCreationRadioButton.Text = "Auto gesture set creation";
			this.AutoCreationRadioButton.CheckedChanged += new System.EventHandler(this.AutoCreationRadioButton_CheckedChanged);
			// 
			// ManualCreationRadioButton
			// 
			this.ManualCreationRadioButton.AutoSize = true;
			this.ManualCreationRadioButton.Location = new System.Drawing.Point(5, 69);
			this.ManualCreationRadioButton.Name = "ManualCreationRadioButton";
			this.ManualCreationRadioButton.Size = new System.Drawing.Size(156, 17);
			this.ManualCreationRadioButton.TabIndex = 1;
			this.ManualCreationRadioButton.Text = "Manual gesture set creation";
			// 
			// BaseGestureComboBox
			// 
			this.BaseGestureComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BaseGestureComboBox.FormattingEnabled = true;
			this.BaseGestureComboBox.Location = new System.Drawing.Point(23, 42);
			this.BaseGestureComboBox.Name = "BaseGestureComboBox";
			this.BaseGestureComboBox.Size = new System.Drawing.Size(212, 21);
			this.BaseGestureComboBox.TabIndex = 6;
			this.BaseGestureComboBox.SelectedIndexChanged += new System.EventHandler(this.BaseGestureComboBox_SelectedIndexChanged);
			// 
			// CreateGestureSetButton
			// 
			this.CreateGestureSetButton.Location = new System.Drawing.Point(12, 195);
			this.CreateGestureSetButton.Name = "CreateGestureSetButton";
			this.CreateGestureSetButton.Size = new System.Drawing.Size(244, 23);
			this.CreateGestureSetButton.TabIndex = 3;
			this.CreateGestureSetButton.Text = "Add to gesture set";
			this.CreateGestureSetButton.UseVisualStyleBackColor = true;
			this.CreateGestureSetButton.Click += new System.EventHandler(this.CreateGestureSetButton_Click);
			// 
			// BaseGestureGroupBox
			// 
			this.BaseGestureGroupBox.Controls.Add(this.BaseGesturePanel);
			this.BaseGestureGroupBox.Location = new System.Drawing.Point(260, 12);
			this.BaseGestureGroupBox.Name = "BaseGestureGroupBox";
			this.BaseGestureGroupBox.Size = new System.Drawing.Size(177, 177);
			this.BaseGestureGroupBox.TabIndex = 7;
			this.BaseGestureGroupBox.TabStop = false;
			this.BaseGestureGroupBox.Text = "Selected gesture";
			// 
			// BaseGesturePanel
			// 
			this.BaseGesturePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.BaseGesturePanel.BaseColor = System.Drawing.Color.Gray;
			this.BaseGesturePanel.EndColor = System.Drawing.Color.Red;
			this.BaseGesturePanel.Gesture = null;
			this.BaseGesturePanel.Location = new System.Drawing.Point(6, 19);
			this.BaseGesturePanel.Name = "BaseGesturePanel";
			this.BaseGesturePanel.Points = new System.Drawing.PointF[0];
			this.BaseGesturePanel.Size = new System.Drawing.Size(165, 152);
			this.BaseGesturePanel.StandardColor = System.Drawing.Color.Black;
			this.BaseGesturePanel.StartColor = System.Drawing.Color.Green;
			this.BaseGesturePanel.TabIndex = 0;
			this.BaseGesturePanel.Transparency = 100;
			// 
			// GestureSetCreationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(443, 229);
			this.Controls.Add(this.BaseGestureGroupBox);
			this.Controls.Add(this.CreateGestureSetButton);
			this.Controls.Add(this.GestureSetGroup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "GestureSetCreationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create gesture set";
			this.GestureSetGroup.ResumeLayout(false);
			this.GestureSetGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.GesturesToCreateNumericUpDown)).EndInit();
			this.BaseGestureGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

	}
}
