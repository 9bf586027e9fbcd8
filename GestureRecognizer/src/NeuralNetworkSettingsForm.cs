/*
 * A dialog for editing the shape of a layered neural network: the input count, the number of
 * layers, and for each layer its neuron count, activation function and alpha, plus a bias for each
 * neuron. The constructor loads the network from a fixed file name or builds a three-layer
 * default. It then copies the network into fields that every control handler edits in place. Two
 * combo boxes choose which layer and which neuron the other controls show. Setting their
 * SelectedIndex drives the refresh through the change handlers. The fields become a NeuralNetwork
 * again only to preview it or to save it to the file it came from.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;

using MouseGestures;
using NeuralNetworks.ActivationFunctions;
using NeuralNetworks;

#endregion



namespace GestureRecognizer
{
    public class NeuralNetworkSettingsForm : Form
    {
        /// <summary>
        /// File name added directly to the folder passed to the constructor; the network is read
        /// from and saved to this one file.
        /// </summary>
        public const string DEFAULT_NET_NAME = "DefaultNet.xml";

        private IContainer components;

        public int InputsCount { get { return this.m_InputsCount; } }
        /// <summary>
        /// Layers, Biases and Functions return the form's own arrays, not copies, so a caller that
        /// reads them after the dialog closes sees the last edits.
        /// </summary>
        public int[] Layers { get { return this.m_Layers; } }
        public double[][] Biases { get { return this.m_Biases; } }
        public IActivationFunction[] Functions { get { return this.m_Functions; } }

        /// <summary>
        /// Neuron count of the last layer; with the default layers {3, 2, 1} this is 1.
        /// </summary>
        public int OutputsCount { get { return m_Layers[m_Layers.Length - 1]; } }

        public NeuralNetworkSettingsForm(string path)
        {
            this.InitializeComponent();

            // No separator is inserted, so the path must already end in one: "nets/" gives
            // "nets/DefaultNet.xml".
            m_FullPath = path + NeuralNetworkSettingsForm.DEFAULT_NET_NAME;

            NeuralNetwork net;

            // With no saved file, a default is built: 10 inputs, layers of 3, 2 and 1 neurons, all
            // biases zero, a linear first layer and sigmoid layers after it.
            if (!File.Exists(m_FullPath))
            {
                int inputsCount = 10;
                int[] layers = new int[] { 3, 2, 1 };

                double[][] biases = new double[][]
                                            {
                                                new double[3],
                                                new double[2],
                                                new double[1]
                                            };

                IActivationFunction[] functions = new IActivationFunction[]
                                                      {
                                                          new LinearFunction(),
                                                          new SigmoidFunction(),
                                                          new SigmoidFunction()
                                                      };

                net = new NeuralNetwork(inputsCount, layers, biases, functions);
            }
            else
                net = new NeuralNetwork(m_FullPath);


            // Whether loaded or built, the network is flattened into the fields below; the input
            // count is read as the first layer's synapses per neuron.
            m_InputsCount = net[0].NeuronsSynapses;
            m_Layers = new int[net.Layers];

            m_Functions = new IActivationFunction[net.Layers];

            m_Biases = new double[m_Layers.Length][];
            
            // Each layer fills one slot in all three arrays, so the arrays share a length and each
            // bias row is as long as its layer's neuron count.
            for (int i = 0; i < net.Layers; i++) 
            {
                m_Layers[i] = net[i].Neurons;
                m_Functions[i] = net[i].Function;
                m_Biases[i] = new double[net[i].Neurons];

                for (int j = 0; j < net[i].Neurons; j++) 
                {
                    m_Biases[i][j] = net[i][j].Bias;
                }
            }


            // These assignments raise ValueChanged only when they differ from the designer values
            // (10 inputs, 3 layers); a different layer count runs
            // LayersNumericUpDown_ValueChanged, which resizes to the same length and keeps the
            // loaded entries.
            InputsNumericUpDown.Value = m_InputsCount;
            LayersNumericUpDown.Value = m_Layers.Length;

            // m_SelectedLayer is still 0 here, so the neuron list is filled for the first layer.
            this.UpdateSelectedLayers();
            this.UpdateSelectedNeurons();

            // Selecting index 0 raises SelectedLayerComboBox_SelectedIndexChanged, which loads
            // layer 0 into the controls and selects neuron 0.
            this.SelectedLayerComboBox.SelectedIndex = 0;
        }
        
        protected override void Dispose(bool disposing) 
        {
            if (disposing && (this.components != null)) 
            {
                this.components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, lays them out and attaches every handler before any field is set;
        /// the spinner values set here decide whether the constructor's later assignments raise
        /// ValueChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.NeuralNetworksSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.LayersNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.NeuralNetworksLayersLabel = new System.Windows.Forms.Label();
            this.InputsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.NeuralNetworksInputsLabel = new System.Windows.Forms.Label();
            this.LayerSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.AlphaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.AlphaLabel = new System.Windows.Forms.Label();
            this.NeuronSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.BiasNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.NeuronBiasLabel = new System.Windows.Forms.Label();
            this.SelectedNeuronComboBox = new System.Windows.Forms.ComboBox();
            this.SelectedNeuronLabel = new System.Windows.Forms.Label();
            this.LayerFunctionComboBox = new System.Windows.Forms.ComboBox();
            this.LayerFunctionLabel = new System.Windows.Forms.Label();
            this.NeuronsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.LayerNeuronsLabel = new System.Windows.Forms.Label();
            this.SelectedLayerComboBox = new System.Windows.Forms.ComboBox();
            this.SelectedLayerLabel = new System.Windows.Forms.Label();
            this.ShowNeuralNetworkButton = new System.Windows.Forms.Button();
            this.SaveNetworkButton = new System.Windows.Forms.Button();
            this.NeuralNetworksSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LayersNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InputsNumericUpDown)).BeginInit();
            this.LayerSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AlphaNumericUpDown)).BeginInit();
            this.NeuronSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BiasNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NeuronsNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // NeuralNetworksSettingsGroupBox
            // 
            this.NeuralNetworksSettingsGroupBox.Controls.Add(this.LayersNumericUpDown);
            this.NeuralNetworksSettingsGroupBox.Controls.Add(this.NeuralNetworksLayersLabel);
            this.NeuralNetworksSettingsGroupBox.Controls.Add(this.InputsNumericUpDown);
            this.NeuralNetworksSettingsGroupBox.Controls.Add(this.NeuralNetworksInputsLabel);
            this.NeuralNetworksSettingsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.NeuralNetworksSettingsGroupBox.Name = "NeuralNetworksSettingsGroupBox";
            this.NeuralNetworksSettingsGroupBox.Size = new System.Drawing.Size(268, 75);
            this.NeuralNetworksSettingsGroupBox.TabIndex = 0;
            this.NeuralNetworksSettingsGroupBox.TabStop = false;
            this.NeuralNetworksSettingsGroupBox.Text = "Neural networks settings";
            // 
            // LayersNumericUpDown
            // 
            this.LayersNumericUpDown.Location = new System.Drawing.Point(142, 45);
            this.LayersNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.LayersNumericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.LayersNumericUpDown.Name = "LayersNumericUpDown";
            this.LayersNumericUpDown.Size = new System.Drawing.Size(120, 20);
            this.LayersNumericUpDown.TabIndex = 1;
            this.LayersNumericUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.LayersNumericUpDown.ValueChanged += new System.EventHandler(this.LayersNumericUpDown_ValueChanged);
            // 
            // NeuralNetworksLayersLabel
            // 
            this.NeuralNetworksLayersLabel.AutoSize = true;
            this.NeuralNetworksLayersLabel.Location = new System.Drawing.Point(6, 47);
            this.NeuralNetworksLayersLabel.Name = "NeuralNetworksLayersLabel";
            this.NeuralNetworksLayersLabel.Size = new System.Drawing.Size(114, 13);
            this.NeuralNetworksLayersLabel.TabIndex = 2;
            this.NeuralNetworksLayersLabel.Text = "Neural networks layers";
            // 
            // InputsNumericUpDown
            // 
            this.InputsNumericUpDown.Location = new System.Drawing.Point(142, 19);
            this.InputsNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.InputsNumericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.InputsNumericUpDown.Name = "InputsNumericUpDown";
            this.InputsNumericUpDown.Size = new System.Drawing.Size(120, 20);
            this.InputsNumericUpDown.TabIndex = 0;
            this.InputsNumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.InputsNumericUpDown.ValueChanged += new System.EventHandler(this.InputsNumericUpDown_ValueChanged);
            // 
            // NeuralNetworksInputsLabel
            // 
            this.NeuralNetworksInputsLabel.AutoSize = true;
            this.NeuralNetworksInputsLabel.Location = new System.Drawing.Point(6, 21);
            this.NeuralNetworksInputsLabel.Name = "NeuralNetworksInputsLabel";
            this.NeuralNetworksInputsLabel.Size = new System.Drawing.Size(115, 13);
            this.NeuralNetworksInputsLabel.TabIndex = 0;
            this.NeuralNetworksInputsLabel.Text = "Neural networks inputs";
            // 
            // LayerSettingsGroupBox
            // 
            this.LayerSettingsGroupBox.Controls.Add(this.AlphaNumericUpDown);
            this.LayerSettingsGroupBox.Controls.Add(this.AlphaLabel);
            this.LayerSettingsGroupBox.Controls.Add(this.NeuronSettingsGroupBox);
            this.LayerSettingsGroupBox.Controls.Add(this.LayerFunctionComboBox);
            this.LayerSettingsGroupBox.Controls.Add(this.LayerFunctionLabel);
            this.LayerSettingsGroupBox.Controls.Add(this.NeuronsNumericUpDown);
            this.LayerSettingsGroupBox.Controls.Add(this.LayerNeuronsLabel);
            this.LayerSettingsGroupBox.Controls.Add(this.SelectedLayerComboBox);
            this.LayerSettingsGroupBox.Controls.Add(this.SelectedLayerLabel);
            this.LayerSettingsGroupBox.Location = new System.Drawing.Point(12, 93);
            this.LayerSettingsGroupBox.Name = "LayerSettingsGroupBox";
            this.LayerSettingsGroupBox.Size = new System.Drawing.Size(268, 215);
            this.LayerSettingsGroupBox.TabIndex = 1;
            this.LayerSettingsGroupBox.TabStop = false;
            this.LayerSettingsGroupBox.Text = "Layer settings";
            // 
            // AlphaNumericUpDown
            // 
            this.AlphaNumericUpDown.DecimalPlaces = 3;
            this.AlphaNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.AlphaNumericUpDown.Location = new System.Drawing.Point(125, 106);
            this.AlphaNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.AlphaNumericUpDown.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.AlphaNumericUpDown.Name = "AlphaNumericUpDown";
            this.AlphaNumericUpDown.Size = new System.Drawing.Size(137, 20);
            this.AlphaNumericUpDown.TabIndex = 5;
            this.AlphaNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.AlphaNumericUpDown.ValueChanged += new System.EventHandler(this.AlphaNumericUpDown_ValueChanged);
            // 
            // AlphaLabel
            // 
            this.AlphaLabel.AutoSize = true;
            this.AlphaLabel.Location = new System.Drawing.Point(5, 108);
            this.AlphaLabel.Name = "AlphaLabel";
            this.AlphaLabel.Size = new System.Drawing.Size(106, 13);
            this.AlphaLabel.TabIndex = 13;
            this.AlphaLabel.Text = "Function alpha value";
            // 
            // NeuronSettingsGroupBox
            // 
            this.NeuronSettingsGroupBox.Controls.Add(this.BiasNumericUpDown);
            this.NeuronSettingsGroupBox.Controls.Add(this.NeuronBiasLabel);
            this.NeuronSettingsGroupBox.Controls.Add(this.SelectedNeuronComboBox);
            this.NeuronSettingsGroupBox.Controls.Add(this.SelectedNeuronLabel);
            this.NeuronSettingsGroupBox.Location = new System.Drawing.Point(9, 132);
            this.NeuronSettingsGroupBox.Name = "NeuronSettingsGroupBox";
            this.NeuronSettingsGroupBox.Size = new System.Drawing.Size(253, 77);
            this.NeuronSettingsGroupBox.TabIndex = 12;
            this.NeuronSettingsGroupBox.TabStop = false;
            this.NeuronSettingsGroupBox.Text = "Neuron settings";
            // 
            // BiasNumericUpDown
            // 
            this.BiasNumericUpDown.DecimalPlaces = 3;
            this.BiasNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.BiasNumericUpDown.Location = new System.Drawing.Point(116, 47);
            this.BiasNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.BiasNumericUpDown.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.BiasNumericUpDown.Name = "BiasNumericUpDown";
            this.BiasNumericUpDown.Size = new System.Drawing.Size(131, 20);
            this.BiasNumericUpDown.TabIndex = 7;
            this.BiasNumericUpDown.ValueChanged += new System.EventHandler(this.BiasNumericUpDown_ValueChanged);
            // 
            // NeuronBiasLabel
            // 
            this.NeuronBiasLabel.AutoSize = true;
            this.NeuronBiasLabel.Location = new System.Drawing.Point(6, 49);
            this.NeuronBiasLabel.Name = "NeuronBiasLabel";
            this.NeuronBiasLabel.Size = new System.Drawing.Size(64, 13);
            this.NeuronBiasLabel.TabIndex = 10;
            this.NeuronBiasLabel.Text = "Neuron bias";
            // 
            // SelectedNeuronComboBox
            // 
            this.SelectedNeuronComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SelectedNeuronComboBox.FormattingEnabled = true;
            this.SelectedNeuronComboBox.Location = new System.Drawing.Point(116, 16);
            this.SelectedNeuronComboBox.Name = "SelectedNeuronComboBox";
            this.SelectedNeuronComboBox.Size = new System.Drawing.Size(131, 21);
            this.SelectedNeuronComboBox.TabIndex = 6;
            this.SelectedNeuronComboBox.SelectedIndexChanged += new System.EventHandler(this.SelectedNeuronComboBox_SelectedIndexChanged);
            // 
            // SelectedNeuronLabel
            // 
            this.SelectedNeuronLabel.AutoSize = true;
            this.SelectedNeuronLabel.Location = new System.Drawing.Point(6, 19);
            this.SelectedNeuronLabel.Name = "SelectedNeuronLabel";
            this.SelectedNeuronLabel.Size = new System.Drawing.Size(85, 13);
            this.SelectedNeuronLabel.TabIndex = 8;
            this.SelectedNeuronLabel.Text = "Selected neuron";
            // 
            // LayerFunctionComboBox
            // 
            this.LayerFunctionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LayerFunctionComboBox.FormattingEnabled = true;
            this.LayerFunctionComboBox.Items.AddRange(new object[] {
            "Bipolar sigmoid",
            "Hyperbolic tangent",
            "Linear",
            "Sigmoid"});
            this.LayerFunctionComboBox.Location = new System.Drawing.Point(125, 77);
            this.LayerFunctionComboBox.Name = "LayerFunctionComboBox";
            this.LayerFunctionComboBox.Size = new System.Drawing.Size(137, 21);
            this.LayerFunctionComboBox.TabIndex = 4;
            this.LayerFunctionComboBox.SelectedIndexChanged += new System.EventHandler(this.LayerFunctionComboBox_SelectedIndexChanged);
            // 
            // LayerFunctionLabel
            // 
            this.LayerFunctionLabel.AutoSize = true;
            this.LayerFunctionLabel.Location = new System.Drawing.Point(6, 80);
            this.LayerFunctionLabel.Name = "LayerFunctionLabel";
            this.LayerFunctionLabel.Size = new System.Drawing.Size(74, 13);
            this.LayerFunctionLabel.TabIndex = 10;
            this.LayerFunctionLabel.Text = "Layer function";
            // 
            // NeuronsNumericUpDown
            // 
            this.NeuronsNumericUpDown.Location = new System.Drawing.Point(125, 51);
            this.NeuronsNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.NeuronsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.NeuronsNumericUpDown.Name = "NeuronsNumericUpDown";
            this.NeuronsNumericUpDown.Size = new System.Drawing.Size(137, 20);
            this.NeuronsNumericUpDown.TabIndex = 3;
            this.NeuronsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.NeuronsNumericUpDown.ValueChanged += new System.EventHandler(this.NeuronsNumericUpDown_ValueChanged);
            // 
            // LayerNeuronsLabel
            // 
            this.LayerNeuronsLabel.AutoSize = true;
            this.LayerNeuronsLabel.Location = new System.Drawing.Point(6, 53);
            this.LayerNeuronsLabel.Name = "LayerNeuronsLabel";
            this.LayerNeuronsLabel.Size = new System.Drawing.Size(74, 13);
            this.LayerNeuronsLabel.TabIndex = 8;
            this.LayerNeuronsLabel.Text = "Layer neurons";
            // 
            // SelectedLayerComboBox
            // 
            this.SelectedLayerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SelectedLayerComboBox.FormattingEnabled = true;
            this.SelectedLayerComboBox.Location = new System.Drawing.Point(125, 24);
            this.SelectedLayerComboBox.Name = "SelectedLayerComboBox";
            this.SelectedLayerComboBox.Size = new System.Drawing.Size(137, 21);
            this.SelectedLayerComboBox.TabIndex = 2;
            this.SelectedLayerComboBox.SelectedIndexChanged += new System.EventHandler(this.SelectedLayerComboBox_SelectedIndexChanged);
            // 
            // SelectedLayerLabel
            // 
            this.SelectedLayerLabel.AutoSize = true;
            this.SelectedLayerLabel.Location = new System.Drawing.Point(6, 27);
            this.SelectedLayerLabel.Name = "SelectedLayerLabel";
            this.SelectedLayerLabel.Size = new System.Drawing.Size(74, 13);
            this.SelectedLayerLabel.TabIndex = 6;
            this.SelectedLayerLabel.Text = "Selected layer";
            // 
            // ShowNeuralNetworkButton
            // 
            this.ShowNeuralNetworkButton.Location = new System.Drawing.Point(12, 314);
            this.ShowNeuralNetworkButton.Name = "ShowNeuralNetworkButton";
            this.ShowNeuralNetworkButton.Size = new System.Drawing.Size(268, 21);
            this.ShowNeuralNetworkButton.TabIndex = 8;
            this.ShowNeuralNetworkButton.Text = "Show &current neural network";
            this.ShowNeuralNetworkButton.UseVisualStyleBackColor = true;
            this.ShowNeuralNetworkButton.Click += new System.EventHandler(this.ShowNeuralNetworkButton_Click);
            // 
            // SaveNetworkButton
            // 
            this.SaveNetworkButton.Location = new System.Drawing.Point(12, 341);
            this.SaveNetworkButton.Name = "SaveNetworkButton";
            this.SaveNetworkButton.Size = new System.Drawing.Size(268, 21);
            this.SaveNetworkButton.TabIndex = 9;
            this.SaveNetworkButton.Text = "&Save neural network";
            this.SaveNetworkButton.UseVisualStyleBackColor = true;
            this.SaveNetworkButton.Click += new System.EventHandler(this.SaveNetworkButton_Click);
            // 
            // NeuralNetworkSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 373);
            this.Controls.Add(this.SaveNetworkButton);
            this.Controls.Add(this.ShowNeuralNetworkButton);
            this.Controls.Add(this.LayerSettingsGroupBox);
            this.Controls.Add(this.NeuralNetworksSettingsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "NeuralNetworkSettingsForm";
            this.ShowInTaskbar = false;
            this.Text = "Neural network settings";
            this.NeuralNetworksSettingsGroupBox.ResumeLayout(false);
            this.NeuralNetworksSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LayersNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InputsNumericUpDown)).EndInit();
            this.LayerSettingsGroupBox.ResumeLayout(false);
            this.LayerSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AlphaNumericUpDown)).EndInit();
            this.NeuronSettingsGroupBox.ResumeLayout(false);
            this.NeuronSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BiasNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NeuronsNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Lists the layer indices 0 to Length-1. Clearing drops the selection, so callers set
        /// SelectedIndex afterwards.
        /// </summary>
        private void UpdateSelectedLayers()
        {
            this.SelectedLayerComboBox.Items.Clear();

            for (int i = 0; i < m_Layers.Length; i++) 
                this.SelectedLayerComboBox.Items.Add(i);
        }
        /// <summary>
        /// Each assignment below can raise that control's handler, which writes the same value
        /// back; the function combo replaces the layer's function with a new one of the same kind
        /// and alpha.
        /// </summary>
        private void OnSelectedLayerChange()
        {
            this.NeuronsNumericUpDown.Value = m_Layers[m_SelectedLayer];
            this.LayerFunctionComboBox.SelectedIndex = this.GetFunctionIndex(m_Functions[m_SelectedLayer]);
            this.AlphaNumericUpDown.Value = (decimal)m_Functions[m_SelectedLayer].Alpha;

            this.UpdateSelectedNeurons();
            // Refilling the list cleared its selection; choosing 0 shows the first bias and keeps
            // m_SelectedNeuron within the new count.
            this.SelectedNeuronComboBox.SelectedIndex = 0;
        }

        private void UpdateSelectedNeurons()
        {
            this.SelectedNeuronComboBox.Items.Clear();

            int neuronsOnLayer = m_Layers[m_SelectedLayer];

            for (int i = 0; i < neuronsOnLayer; i++)
                this.SelectedNeuronComboBox.Items.Add(i);
        }
        private void OnSelectedNeuronChange()
        {
            this.BiasNumericUpDown.Value = (decimal)m_Biases[m_SelectedLayer][m_SelectedNeuron];
        }

        private void InputsNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            m_InputsCount = (int)this.InputsNumericUpDown.Value;
        }
        private void LayersNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // These arrays take the new size from the spinner, and the current arrays are copied
            // into them.
            int[] newLayers = new int[(int)this.LayersNumericUpDown.Value];
            IActivationFunction[] newFunctions = new IActivationFunction[newLayers.Length];
            double[][] newBiases = new double[newLayers.Length][];

            // Growing keeps every layer and appends layers of one neuron: {3, 2, 1} at 5 layers
            // gives {3, 2, 1, 1, 1}. Shrinking keeps the leading layers: at 2 layers it gives {3,
            // 2}.
            if (newLayers.Length >= m_Layers.Length) 
            {
                m_Layers.CopyTo(newLayers, 0);

                int diff = newLayers.Length - m_Layers.Length;
                int start = m_Layers.Length;

                for (int i = 0; i < diff; i++)
                    newLayers[start + i] = 1;
            }
            else
            {
                for (int i = 0; i < newLayers.Length; i++)
                    newLayers[i] = m_Layers[i];
            }

            // Added layers get a sigmoid function; existing function objects carry over by
            // reference, alpha included.
            if (newFunctions.Length >= m_Functions.Length)
            {
                m_Functions.CopyTo(newFunctions, 0);

                int diff = newFunctions.Length - m_Functions.Length;
                int start = m_Functions.Length;

                for (int i = 0; i < diff; i++)
                    newFunctions[start + i] = new SigmoidFunction();
            }
            else
            {
                for (int i = 0; i < newFunctions.Length; i++)
                    newFunctions[i] = m_Functions[i];
            }

            // Existing bias rows are reused, not copied; each added layer gets one bias of 0,
            // matching its single neuron.
            if (newBiases.Length >= m_Biases.Length) 
            {
                for (int i = 0; i < m_Biases.Length; i++)
                    newBiases[i] = m_Biases[i];

                int diff = newBiases.Length - m_Biases.Length;
                int start = m_Biases.Length;

                for (int i = 0; i < diff; i++)
                    newBiases[start + i] = new double[1];
            }
            else
            {
                for (int i = 0; i < newBiases.Length; i++)
                    newBiases[i] = m_Biases[i];
            }

            // All three arrays are replaced together so they keep one shared length.
            m_Layers = newLayers;
            m_Functions = newFunctions;
            m_Biases = newBiases;

            this.UpdateSelectedLayers();
            // Going back to layer 0 refreshes every layer and neuron control and keeps
            // m_SelectedLayer inside the resized arrays.
            this.SelectedLayerComboBox.SelectedIndex = 0;
        }
        private void SelectedLayerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the items raises this event with index -1; the guard skips that case.
            if (this.SelectedLayerComboBox.SelectedIndex != -1) 
            {
                m_SelectedLayer = this.SelectedLayerComboBox.SelectedIndex;
                this.OnSelectedLayerChange();
            }
        }

        private void NeuronsNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Stores the new count, then resizes that layer's bias row to match. Added neurons get
            // bias 1: [0.5, 0.2] grown to 4 gives [0.5, 0.2, 1, 1], and shrunk to 1 gives [0.5].
            m_Layers[m_SelectedLayer] = (int)this.NeuronsNumericUpDown.Value;

            double[] newBiases = new double[m_Layers[m_SelectedLayer]];

            if (newBiases.Length >= m_Biases[m_SelectedLayer].Length) 
            {
                m_Biases[m_SelectedLayer].CopyTo(newBiases, 0);
                int diff = newBiases.Length - m_Biases[m_SelectedLayer].Length;
                int oldBiasesLength = m_Biases[m_SelectedLayer].Length;

                for (int i = 0; i < diff; i++)
                    newBiases[oldBiasesLength + i] = 1;
            }
            else
            {
                for (int i = 0; i < newBiases.Length; i++)
                    newBiases[i] = m_Biases[m_SelectedLayer][i];
            }

            m_Biases[m_SelectedLayer] = newBiases;

            this.UpdateSelectedNeurons();
            // Rebuilding the list and selecting neuron 0 keeps m_SelectedNeuron inside a shortened
            // row.
            this.SelectedNeuronComboBox.SelectedIndex = 0;
        }
        private void LayerFunctionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With a selection, a new function of the chosen kind replaces the layer's function
            // and keeps its alpha.
            if (this.LayerFunctionComboBox.SelectedIndex != -1) 
            {
                m_Functions[m_SelectedLayer] = GetFunctionByIndex(this.LayerFunctionComboBox.SelectedIndex);
            }
        }
        private void AlphaNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Alpha is changed on the existing function object rather than by replacing it.
            m_Functions[m_SelectedLayer].Alpha = (double)this.AlphaNumericUpDown.Value;
        }
        private void SelectedNeuronComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.SelectedNeuronComboBox.SelectedIndex != -1) 
            {
                m_SelectedNeuron = this.SelectedNeuronComboBox.SelectedIndex;
                this.OnSelectedNeuronChange();
            }
        }

        private void BiasNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The row length equals the layer's neuron count, and the neuron list offers only
            // those indices.
            m_Biases[m_SelectedLayer][m_SelectedNeuron] = (double)this.BiasNumericUpDown.Value;
        }

        /// <summary>
        /// Builds a network from the current fields without saving it, shows it in a modal preview,
        /// and disposes the preview form when it closes.
        /// </summary>
        private void ShowNeuralNetworkButton_Click(object sender, EventArgs e)
        {
            NeuralNetwork net = new NeuralNetwork(m_InputsCount, m_Layers, m_Biases, m_Functions);
            NeuralNetworkPreviewForm previewForm = new NeuralNetworkPreviewForm(net);

            previewForm.ShowDialog();
            previewForm.Dispose();
        }

        /// <summary>
        /// Indices follow the item order of LayerFunctionComboBox: Bipolar sigmoid, Hyperbolic
        /// tangent, Linear, Sigmoid. Any other type maps to 2, Linear.
        /// </summary>
        private int GetFunctionIndex(IActivationFunction function)
        {
            if (function is BipolarSigmoidFunction) return 0;
            if (function is HyperbolicTangentFunction) return 1;
            if (function is LinearFunction) return 2;
            if (function is SigmoidFunction) return 3;

            return 2;
        }
        /// <summary>
        /// Reverse of GetFunctionIndex, using the selected layer's current alpha: index 1 with
        /// alpha 2.0 gives a hyperbolic tangent with alpha 2.0. An index outside 0 to 3 gives a
        /// sigmoid.
        /// </summary>
        private IActivationFunction GetFunctionByIndex(int index)
        {
            switch(index)
            {
                case 0:
                    return new BipolarSigmoidFunction(m_Functions[m_SelectedLayer].Alpha);
                case 1:
                    return new HyperbolicTangentFunction(m_Functions[m_SelectedLayer].Alpha);
                case 2:
                    return new LinearFunction(m_Functions[m_SelectedLayer].Alpha);
                case 3:
                    return new SigmoidFunction(m_Functions[m_SelectedLayer].Alpha);
            }

            return new SigmoidFunction(m_Functions[m_SelectedLayer].Alpha);
        }

        private void SaveNetworkButton_Click(object sender, EventArgs e)
        {
            // After a Yes, the network is rebuilt from the fields and saved to m_FullPath, and
            // setting DialogResult to OK closes a modally shown form. After a No, nothing changes
            // and the form stays open.
            DialogResult result = MessageBox.Show("Changing the neural network will invalidate all trained networks.\nSave the net?",
                "Save the net?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes) 
            {
                NeuralNetwork net = new NeuralNetwork(m_InputsCount, m_Layers, m_Biases, m_Functions);
                net.Save(m_FullPath);

                this.DialogResult = DialogResult.OK;
            }
        }

        private GroupBox NeuralNetworksSettingsGroupBox;
        private NumericUpDown InputsNumericUpDown;
        private Label NeuralNetworksInputsLabel;
        private NumericUpDown LayersNumericUpDown;
        private Label NeuralNetworksLayersLabel;
        private GroupBox LayerSettingsGroupBox;
        private ComboBox SelectedLayerComboBox;
        private Label SelectedLayerLabel;
        private NumericUpDown NeuronsNumericUpDown;
        private Label LayerNeuronsLabel;
        private ComboBox LayerFunctionComboBox;
        private Label LayerFunctionLabel;
        private GroupBox NeuronSettingsGroupBox;
        private NumericUpDown BiasNumericUpDown;
        private Label NeuronBiasLabel;
        private ComboBox SelectedNeuronComboBox;
        private Label SelectedNeuronLabel;
        private Button ShowNeuralNetworkButton;
        private NumericUpDown AlphaNumericUpDown;
        private Label AlphaLabel;
        private Button SaveNetworkButton;

        /// <summary>
        /// The editable model: m_Layers[i] is layer i's neuron count, m_Biases[i] holds one bias
        /// per neuron of that layer, and m_Functions[i] is that layer's activation function.
        /// </summary>
        private int m_InputsCount;
        private int[] m_Layers;
        private double[][] m_Biases;
        private IActivationFunction[] m_Functions;

        /// <summary>
        /// Indices of the layer and neuron that the controls show; both start at 0 and only the
        /// selection combo handlers set them.
        /// </summary>
        private int m_SelectedLayer;
        private int m_SelectedNeuron;

        private string m_FullPath;
    }
}
