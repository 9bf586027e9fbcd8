/*
 * Collects neural-network training parameters in a dialog whose controls are bound two-way to
 * Settings.Default with OnPropertyChanged, so each edit goes straight into the settings object.
 * OnClosed saves those settings however the form is closed. The start button closes with OK for
 * the caller to act on. The negative-examples checkbox enables or disables the per-example
 * maximum, and Load applies the same rule to the initial state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GestureRecognizer
{
	public class NeuralNetworkTrainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Limits set in InitializeComponent: epochs run from 1 to 100000 and negatives from 1 to
		/// 1000000, while learning rate, momentum and error limit run from 0.0001 to 1 in steps of
		/// 0.0001.
		/// </summary>
		private System.Windows.Forms.NumericUpDown MaximumEpochsNumericUpDown;
		private System.Windows.Forms.Label MaximumEpochsLabel;
		private System.Windows.Forms.NumericUpDown ErrorLimitNumericUpDown;
		private System.Windows.Forms.NumericUpDown MomentumNumericUpDown;
		private System.Windows.Forms.NumericUpDown LerningRateNumericUpDown;
		private System.Windows.Forms.Label MomentumLabel;
		private System.Windows.Forms.Label ErrorLimitLabel;
		private System.Windows.Forms.Label LearningRateLabel;
		private System.Windows.Forms.Button StartTrainingButton;
		private System.Windows.Forms.CheckBox UseNegativeExamplesCheckBox;
		private System.Windows.Forms.CheckBox OnlyUntrainedCheckBox;
		private System.Windows.Forms.NumericUpDown MaximumNegativesNumericUpDown;
		private System.Windows.Forms.Label MaximumNegativesLabel;
		private GestureMainForm m_MainForm;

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
			this.MaximumEpochsLabel = new System.Windows.Forms.Label();
			this.MomentumLabel = new System.Windows.Forms.Label();
			this.ErrorLimitLabel = new System.Windows.Forms.Label();
			this.LearningRateLabel = new System.Windows.Forms.Label();
			this.StartTrainingButton = new System.Windows.Forms.Button();
			this.MaximumNegativesLabel = new System.Windows.Forms.Label();
			this.MaximumNegativesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.OnlyUntrainedCheckBox = new System.Windows.Forms.CheckBox();
			this.UseNegativeExamplesCheckBox = new System.Windows.Forms.CheckBox();
			this.MaximumEpochsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.ErrorLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.MomentumNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.LerningRateNumericUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.MaximumNegativesNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MaximumEpochsNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ErrorLimitNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MomentumNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LerningRateNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// MaximumEpochsLabel
			// 
			this.MaximumEpochsLabel.AutoEllipsis = true;
			this.MaximumEpochsLabel.AutoSize = true;
			this.MaximumEpochsLabel.Location = new System.Drawing.Point(9, 87);
			this.MaximumEpochsLabel.Name = "MaximumEpochsLabel";
			this.MaximumEpochsLabel.Size = new System.Drawing.Size(89, 13);
			this.MaximumEpochsLabel.TabIndex = 20;
			this.MaximumEpochsLabel.Text = "Maximum epochs";
			// 
			// MomentumLabel
			// 
			this.MomentumLabel.AutoEllipsis = true;
			this.MomentumLabel.AutoSize = true;
			this.MomentumLabel.Location = new System.Drawing.Point(9, 61);
			this.MomentumLabel.Name = "MomentumLabel";
			this.MomentumLabel.Size = new System.Drawing.Size(59, 13);
			this.MomentumLabel.TabIndex = 19;
			this.MomentumLabel.Text = "Momentum";
			// 
			// ErrorLimitLabel
			// 
			this.ErrorLimitLabel.AutoEllipsis = true;
			this.ErrorLimitLabel.AutoSize = true;
			this.ErrorLimitLabel.Location = new System.Drawing.Point(9, 35);
			this.ErrorLimitLabel.Name = "ErrorLimitLabel";
			this.ErrorLimitLabel.Size = new System.Drawing.Size(49, 13);
			this.ErrorLimitLabel.TabIndex = 16;
			this.ErrorLimitLabel.Text = "Error limit";
			// 
			// LearningRateLabel
			// 
			this.LearningRateLabel.AutoEllipsis = true;
			this.LearningRateLabel.AutoSize = true;
			this.LearningRateLabel.Location = new System.Drawing.Point(9, 9);
			this.LearningRateLabel.Name = "LearningRateLabel";
			this.LearningRateLabel.Size = new System.Drawing.Size(69, 13);
			this.LearningRateLabel.TabIndex = 13;
			this.LearningRateLabel.Text = "Learning rate";
			// 
			// StartTrainingButton
			// 
			this.StartTrainingButton.Location = new System.Drawing.Point(12, 192);
			this.StartTrainingButton.Name = "StartTrainingButton";
			this.StartTrainingButton.Size = new System.Drawing.Size(224, 23);
			this.StartTrainingButton.TabIndex = 5;
			this.StartTrainingButton.Text = "&Start training";
			this.StartTrainingButton.UseVisualStyleBackColor = true;
			this.StartTrainingButton.Click += new System.EventHandler(this.StartTrainingButton_Click);
			// 
			// MaximumNegativesLabel
			// 
			this.MaximumNegativesLabel.AutoEllipsis = true;
			this.MaximumNegativesLabel.AutoSize = true;
			this.MaximumNegativesLabel.Location = new System.Drawing.Point(29, 148);
			this.MaximumNegativesLabel.Name = "MaximumNegativesLabel";
			this.MaximumNegativesLabel.Size = new System.Drawing.Size(111, 13);
			this.MaximumNegativesLabel.TabIndex = 23;
			this.MaximumNegativesLabel.Text = "Maximum per example";
			// 
			// MaximumNegativesNumericUpDown
			// 
			this.MaximumNegativesNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::GestureRecognizer.Properties.Settings.Default, "MaximumNegativesExamples", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.MaximumNegativesNumericUpDown.Location = new System.Drawing.Point(164, 146);
			this.MaximumNegativesNumericUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.MaximumNegativesNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.MaximumNegativesNumericUpDown.Name = "MaximumNegativesNumericUpDown";
			this.MaximumNegativesNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.MaximumNegativesNumericUpDown.TabIndex = 22;
			this.MaximumNegativesNumericUpDown.Value = global::GestureRecognizer.Properties.Settings.Default.MaximumNegativesExamples;
			// 
			// OnlyUntrainedCheckBox
			// 
			this.OnlyUntrainedCheckBox.AutoSize = true;
			this.OnlyUntrainedCheckBox.Checked = global::GestureRecognizer.Properties.Settings.Default.TrainUntrainedOnly;
			this.OnlyUntrainedCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::GestureRecognizer.Properties.Settings.Default, "TrainUntrainedOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.OnlyUntrainedCheckBox.Location = new System.Drawing.Point(12, 169);
			this.OnlyUntrainedCheckBox.Name = "OnlyUntrainedCheckBox";
			this.OnlyUntrainedCheckBox.Size = new System.Drawing.Size(119, 17);
			this.OnlyUntrainedCheckBox.TabIndex = 21;
			this.OnlyUntrainedCheckBox.Text = "&Train untrained only";
			this.OnlyUntrainedCheckBox.UseVisualStyleBackColor = true;
			// 
			// UseNegativeExamplesCheckBox
			// 
			this.UseNegativeExamplesCheckBox.AutoSize = true;
			this.UseNegativeExamplesCheckBox.Checked = global::GestureRecognizer.Properties.Settings.Default.UseNegativeExamples;
			this.UseNegativeExamplesCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::GestureRecognizer.Properties.Settings.Default, "UseNegativeExamples", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.UseNegativeExamplesCheckBox.Location = new System.Drawing.Point(12, 123);
			this.UseNegativeExamplesCheckBox.Name = "UseNegativeExamplesCheckBox";
			this.UseNegativeExamplesCheckBox.Size = new System.Drawing.Size(136, 17);
			this.UseNegativeExamplesCheckBox.TabIndex = 4;
			this.UseNegativeExamplesCheckBox.Text = "&Use negative examples";
			this.UseNegativeExamplesCheckBox.UseVisualStyleBackColor = true;
			this.UseNegativeExamplesCheckBox.CheckedChanged += new System.EventHandler(this.UseNegativeExamplesCheckBox_CheckedChanged);
			// 
			// MaximumEpochsNumericUpDown
			// 
			this.MaximumEpochsNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::GestureRecognizer.Properties.Settings.Default, "MaximumEpochs", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.MaximumEpochsNumericUpDown.Location = new System.Drawing.Point(164, 85);
			this.MaximumEpochsNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.MaximumEpochsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.MaximumEpochsNumericUpDown.Name = "MaximumEpochsNumericUpDown";
			this.MaximumEpochsNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.MaximumEpochsNumericUpDown.TabIndex = 3;
			this.MaximumEpochsNumericUpDown.Value = global::GestureRecognizer.Properties.Settings.Default.MaximumEpochs;
			// 
			// ErrorLimitNumericUpDown
			// 
			this.ErrorLimitNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::GestureRecognizer.Properties.Settings.Default, "ErrorLimit", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.ErrorLimitNumericUpDown.DecimalPlaces = 4;
			this.ErrorLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            262144});
			this.ErrorLimitNumericUpDown.Location = new System.Drawing.Point(164, 33);
			this.ErrorLimitNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.ErrorLimitNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
			this.ErrorLimitNumericUpDown.Name = "ErrorLimitNumericUpDown";
			this.ErrorLimitNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.ErrorLimitNumericUpDown.TabIndex = 1;
			this.ErrorLimitNumericUpDown.Value = global::GestureRecognizer.Properties.Settings.Default.ErrorLimit;
			// 
			// MomentumNumericUpDown
			// 
			this.MomentumNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::GestureRecognizer.Properties.Settings.Default, "Momentum", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.MomentumNumericUpDown.DecimalPlaces = 4;
			this.MomentumNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            262144});
			this.MomentumNumericUpDown.Location = new System.Drawing.Point(164, 59);
			this.MomentumNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.MomentumNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
			this.MomentumNumericUpDown.Name = "MomentumNumericUpDown";
			this.MomentumNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.MomentumNumericUpDown.TabIndex = 2;
			this.MomentumNumericUpDown.Value = global::GestureRecognizer.Properties.Settings.Default.Momentum;
			// 
			// LerningRateNumericUpDown
			// 
			this.LerningRateNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::GestureRecognizer.Properties.Settings.Default, "LearningRate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.LerningRateNumericUpDown.DecimalPlaces = 4;
			this.LerningRateNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            262144});
			this.LerningRateNumericUpDown.Location = new System.Drawing.Point(164, 7);
			this.LerningRateNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.LerningRateNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
			this.LerningRateNumericUpDown.Name = "LerningRateNumericUpDown";
			this.LerningRateNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.LerningRateNumericUpDown.TabIndex = 0;
			this.LerningRateNumericUpDown.Value = global::GestureRecognizer.Properties.Settings.Default.LearningRate;
			// 
			// NeuralNetworkTrainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(248, 227);
			this.Controls.Add(this.MaximumNegativesLabel);
			this.Controls.Add(this.MaximumNegativesNumericUpDown);
			this.Controls.Add(this.OnlyUntrainedCheckBox);
			this.Controls.Add(this.UseNegativeExamplesCheckBox);
			this.Controls.Add(this.StartTrainingButton);
			this.Controls.Add(this.MaximumEpochsNumericUpDown);
			this.Controls.Add(this.MaximumEpochsLabel);
			this.Controls.Add(this.ErrorLimitNumericUpDown);
			this.Controls.Add(this.MomentumNumericUpDown);
			this.Controls.Add(this.LerningRateNumericUpDown);
			this.Controls.Add(this.MomentumLabel);
			this.Controls.Add(this.ErrorLimitLabel);
			this.Controls.Add(this.LearningRateLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "NeuralNetworkTrainForm";
			this.ShowInTaskbar = false;
			this.Text = "Training settings";
			this.Load += new System.EventHandler(this.NeuralNetworkTrainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.MaximumNegativesNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MaximumEpochsNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ErrorLimitNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MomentumNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LerningRateNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public NeuralNetworkTrainForm(GestureMainForm main_form)
		{
			InitializeComponent();
			m_MainForm = main_form;
		}

		private void StartTrainingButton_Click(object sender, System.EventArgs e)
		{
			// No values are passed back, because the bound controls have already written them into
			// Settings.Default.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Runs on every close, including the title-bar close, so edited values persist even when
		/// training is not started.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			GestureRecognizer.Properties.Settings.Default.Save();
		}

		private void UseNegativeExamplesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (UseNegativeExamplesCheckBox.Checked)
			{
				MaximumNegativesLabel.Enabled = true;
				MaximumNegativesNumericUpDown.Enabled = true;
			}
			else
			{
				MaximumNegativesLabel.Enabled = false;
				MaximumNegativesNumericUpDown.Enabled = false;
			}
		}

		/// <summary>
		/// InitializeComponent sets Checked from the settings before subscribing CheckedChanged, so
		/// that handler never ran for the initial value, and the enabled state is synced here
		/// instead.
		/// </summary>
		private void NeuralNetworkTrainForm_Load(object sender, System.EventArgs e)
		{
			if (UseNegativeExamplesCheckBox.Checked)
			{
				MaximumNegativesLabel.Enabled = true;
				MaximumNegativesNumericUpDown.Enabled = true;
			}
			else
			{
				MaximumNegativesLabel.Enabled = false;
				MaximumNegativesNumericUpDown.Enabled = false;
			}
		}
	}
}
