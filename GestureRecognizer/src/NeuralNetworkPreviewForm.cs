/*
 * Shows one network's text in a read-only, scrollable, unwrapped text box that fills a small tool
 * window centred on its parent.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;

using NeuralNetworks;

#endregion

namespace GestureRecognizer
{
    /// <summary>
    /// Read-only view of one network: its layers, each neuron's bias and function, as
    /// NeuralNetwork.ToString writes them.
    /// </summary>
    public class NeuralNetworkPreviewForm : Form
    {
        private IContainer components;

        public NeuralNetworkPreviewForm(NeuralNetwork net)
        {
            // The text box exists only after InitializeComponent, so the text is set afterwards.
            this.InitializeComponent();

            // A multiline TextBox breaks lines on "\r\n" only.
            this.NeuralNetworkTextBox.Text = net.ToString().Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// components is never assigned here, so only the base form disposes the text box.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.NeuralNetworkTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // NeuralNetworkTextBox
            // 
            this.NeuralNetworkTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NeuralNetworkTextBox.Multiline = true;
            this.NeuralNetworkTextBox.Name = "NeuralNetworkTextBox";
            this.NeuralNetworkTextBox.ReadOnly = true;
            this.NeuralNetworkTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.NeuralNetworkTextBox.TabIndex = 0;
            this.NeuralNetworkTextBox.WordWrap = false;
            // 
            // NeuralNetworkPreviewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 320);
            this.Controls.Add(this.NeuralNetworkTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "NeuralNetworkPreviewForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Current neural network";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private TextBox NeuralNetworkTextBox;
    }
}
