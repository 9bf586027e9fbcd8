using System;
using System.Common;
using System.Text;
using System.Xml;

namespace NeuralNetworks
{
	/// <summary>
	/// Represents a formal neural network with n implicit layers
	/// </summary>
	public class NeuralNetwork
	{
		#region Events
		/// <summary>
		/// Raised any time some I/O activity (such as deserializing or serializing of the neural net from/to a stream) makes some progress
		/// </summary>
		[field: NonSerialized()]
		public event OnIOActivityProgress IOProgress;
		/// <summary>
		/// Raised any time the neural net calculates an output
		/// </summary>
		[field: NonSerialized()]
		public event OnOutputsComputed OutputsComputed;
		#endregion
		#region Fields
		/// <summary>
		/// Represents the neural network layers
		/// </summary>
		private Layer[] m_Layers;
		#endregion

		#region Accessors
		/// <summary>
		/// Returns the number of inputs of the neural network
		/// </summary>
		public int Inputs
		{
			// Reads the first layer, so it throws when no layers have been built; the input count
			// of a network is the synapse count of that layer.
			get { return this.m_Layers[0].NeuronsSynapses; }
		}
		/// <summary>
		/// Returns the number of layers
		/// </summary>
		public int Layers
		{
			get { return (this.m_Layers == null) ? 0 : this.m_Layers.Length; }
		}
		/// <summary>
		/// Returns the output of the last performed calculation
		/// </summary>
		public double[] Output
		{
			// This is the output layer's own buffer, which the next Compute call overwrites in
			// place; callers that keep results must copy them.
			get { return this.m_Layers[this.m_Layers.Length - 1].Output; }
		}
		/// <summary>
		/// Returns the i-th layer in the list of layers of this neural network
		/// </summary>
		public Layer this[int index]
		{
			get { return this.m_Layers[index]; }
		}
		/// <summary>
		/// Returns the output layer of this neural network
		/// </summary>
		public Layer OutputLayer
		{
			get { return this.m_Layers[this.m_Layers.Length - 1]; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new neural network given its disk file
		/// </summary>
		/// <param name="full_path">Path to disk file</param>
		public NeuralNetwork(string full_path)
		{
			try
			{
				// Any failure here, including a missing file, is only written to the console, so
				// the constructed network may have no layers at all.
				using (XmlTextReader reader = new XmlTextReader(full_path))
				{
					// A null resolver stops the reader from fetching external DTDs or entities
					// named in the file.
					reader.XmlResolver = null;
					this.Deserialize(reader);
					reader.Close();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while creating neural net data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
			}
		} // NeuralNetwork
		/// <summary>
		/// Initializes a new neural network with data contained inside the given XML reader
		/// </summary>
		public NeuralNetwork(XmlReader reader)
		{
			// Deserialize falls back to a default two-layer linear network if the data cannot be
			// read, and throws.
			this.Deserialize(reader);
		} // NeuralNetwork
		/// <summary>
		/// Initializes a new neural network (with all layers) with the given parameters
		/// </summary>
		/// <param name="inputs">The number of inputs for this neural net</param>
		/// <param name="layers">List of all neural net layers</param>
		/// <param name="biases">List of biases for each layer of neurons</param>
		/// <param name="layer_functions">List of activation functions for each layer</param>
		/// <exception cref="ArgumentException">This exception arises when some (or more) of the given parameters are invalid (ie: null arrays, negative inputs, layers count and biases count and layer_functions count mismatch, etc.)</exception>
		public NeuralNetwork(int inputs, int[] layers, double[][] biases, IActivationFunction[] layer_functions)
		{
			this.Initialize(inputs, layers, biases, layer_functions);
		} // NeuralNetwork
		#endregion

		#region Methods
		/// <summary>
		/// Initializes this neural network with the given layers
		/// </summary>
		/// <param name="layers">List of pre-built neural network layers</param>
		/// <exception cref="ArgumentException">This exceptions arises when at least two layers were not supplied</exception>
		private void Initialize(Layer[] layers)
		{
			// The deserializer passes its layer array here, which is still null when no "layers"
			// element was seen; that throws NullReferenceException and lands in the default
			// fallback.
			if (layers.Length < 2)
				throw new ArgumentException("Layers must be at least 2 (input layer plus output layer)", "layers");
			this.m_Layers = layers;
		} // Initialize
		/// <summary>
		/// Initializes this neural network with the given parameters
		/// </summary>
		/// <param name="inputs">The number of inputs for this neural net</param>
		/// <param name="layers">List of all neural net layers</param>
		/// <param name="biases">List of biases for each layer of neurons</param>
		/// <param name="layer_functions">List of activation functions for each layer</param>
		/// <exception cref="ArgumentException">This exception arises when some (or more) of the given parameters are invalid (ie: null arrays, negative inputs, layers count and biases count and layer_functions count mismatch, etc.)</exception>
		private void Initialize(int inputs, int[] layers, double[][] biases, IActivationFunction[] layer_functions)
		{
			// Check params
			if (inputs < 1)
				throw new ArgumentException("Inputs must be a strictly positive value", "inputs");
			if (layers == null)
				throw new ArgumentException("Layers cannot be null", "layers");
			if (biases == null)
				throw new ArgumentException("Biases cannot be null", "biases");
			if (layer_functions == null)
				throw new ArgumentException("Functions cannot be null", "layer_function");
			if (layers.Length < 2)
				throw new ArgumentException("Layers must be at least 2 (input and output layer)", "layers");
			if (biases.Length != layers.Length)
				throw new ArgumentException("Biases must be as much as layers", "biases");
			if (layer_functions.Length != layers.Length)
				throw new ArgumentException("Layer functions must be as many as layers", "layer_functions");
			// The layer sizes are compared against the bias rows, so a null bias row throws
			// NullReferenceException rather than ArgumentException.
			for (int i = 0; i < layers.Length; i++)
				if (layers[i] != biases[i].Length)
					throw new ArgumentException("Biases must be as much as layer neurons", "biases[" + i + "]");
			// Prepare layers
			this.m_Layers = new Layer[layers.Length];
			// Each layer takes as many synapses as the previous layer has neurons. With inputs 3
			// and layers {4, 2}, layer 0 has 4 neurons of 3 synapses and layer 1 has 2 neurons of
			// 4 synapses.
			int neurons_synapses = inputs;
			for (int i = 0; i < layers.Length; i++)
			{
				this.m_Layers[i] = new Layer(neurons_synapses, layers[i], biases[i], layer_functions[i]);
				neurons_synapses = layers[i];
			}
		} // Initialize
		/// <summary>
		/// Computes the neural net output for the given input
		/// </summary>
		/// <param name="input">Input array</param>
		/// <returns>Computed outputs</returns>
		/// <exception cref="ArgumentException">This exception arises when the input array length and the neural net inputs number mismatch</exception>
		public double[] Compute(double[] input)
		{
			// Only the first layer's width is checked, because every later layer was sized from
			// the layer before it.
			if (input.Length != this.m_Layers[0].NeuronsSynapses)
				throw new ArgumentException("Input array length mismatch", "input");
			double[] actual_input = input;
			// Each layer returns its reusable output buffer, so the returned array is the output
			// layer's own storage.
			for (int i = 0; i < this.m_Layers.Length; i++)
				actual_input = this.m_Layers[i].Compute(actual_input);
			// Raise the event
			if (this.OutputsComputed != null)
				this.OutputsComputed(input, actual_input);
			return actual_input;
		} // Compute
		/// <summary>
		/// Returns informations about this neural net
		/// </summary>
		/// <returns>Informations about this neural net</returns>
		public override string ToString()
		{
			// A network without layers shows 0 inputs and "NULL".
			string ret = "Neural net (Inputs: " + (this.m_Layers != null ? this.m_Layers[0].NeuronsSynapses : 0) + ")\n------------------------\n";
			if (this.m_Layers != null)
			{
				for (int i = 0; i < this.m_Layers.Length; i++)
				{
					ret += "Layer " + i + ":\n";
					for (int j = 0; j < this.m_Layers[i].Neurons; j++)
						ret += "\tNeuron " + j + " (Bias: " + this.m_Layers[i][j].Bias + ", Function: " + this.m_Layers[i][j].Function + ")\n";
				}
			}
			else
				ret += "NULL\n";
			ret += "------------------------\n";
			return ret;
		} // ToString
		/// <summary>
		/// Returns a complete detailed overview of this neural net
		/// </summary>
		/// <returns>A complete detailed overview of this neural net</returns>
		public string ToCompleteString()
		{
			string ret = "Neural net (Inputs: " + (this.m_Layers != null ? this.m_Layers[0].NeuronsSynapses : 0) + ")\n------------------------\n";
			if (this.m_Layers != null)
			{
				for (int i = 0; i < this.m_Layers.Length; i++)
					ret += "Layer " + i + ":\n" + this.m_Layers[i] + "\n\n";
			}
			else
				ret += "NULL\n";
			ret += "------------------------\n";
			return ret;
		} // ToCompleteString
		/// <summary>
		/// Tests for equality between this neural net and the given object
		/// </summary>
		/// <param name="obj">The instance to test for equality with this neural net</param>
		/// <returns>True if the two objects are equivalent, else false</returns>
		public override bool Equals(object obj)
		{
			if (obj == this) return true;
			NeuralNetwork net = obj as NeuralNetwork;
			if (net == null) return false;
			// Layers are compared in order by neuron weights and biases as Layer.Equals defines
			// them; only the layer count is checked at this level.
			if (this.m_Layers.Length != net.m_Layers.Length) return false;
			for (int i = 0; i < this.m_Layers.Length; i++)
				if (this.m_Layers[i].Equals(net.m_Layers[i]) == false) return false;
			return true;
		} // Equals
		/// <summary>
		/// Returns the hash code of this neural net
		/// </summary>
		/// <returns>A value representing the hash code of this neural net</returns>
		public override int GetHashCode()
		{
			// The sum of the layer hash codes is order-independent, which keeps it consistent with
			// Equals, since equal networks have equal layers in the same order.
			int ret = 0;
			for (int i = 0; i < this.m_Layers.Length; i++)
				ret += this.m_Layers[i].GetHashCode();
			return ret;
		} // GetHashCode
		/// <summary>
		/// Serializes a neural network with data contained inside the given XML writer
		/// </summary>
		/// <param name="writer">Data bucket</param>
		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("neural_net");
			writer.WriteStartElement("layers");
			// The "count" attribute tells Deserialize how many layer elements to read, so it must
			// be written before the layers themselves.
			writer.WriteAttributeString("count", this.m_Layers.Length.ToString());
			for (int i = 0; i < this.m_Layers.Length; i++)
			{
				this.m_Layers[i].Serialize(writer);
				if (this.IOProgress != null)
					this.IOProgress("Neural network layer " + (i + 1) + "/" + this.m_Layers.Length + " saved...");
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		} // Serialize
		/// <summary>
		/// Initializes a neural network with data contained inside the given XML reader
		/// </summary>
		/// <param name="reader">Data source</param>
		public void Deserialize(XmlReader reader)
		{
			try
			{
				Layer[] layers = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							if (reader.Name == "layers")
							{
								// Each Layer reads its own element and returns on its closing tag,
								// which leaves the reader positioned for the next layer.
								layers = new Layer[int.Parse(reader["count"])];
								for (int i = 0; i < layers.Length; i++)
								{
									layers[i] = new Layer(reader);
									if (this.IOProgress != null)
										this.IOProgress("Neural network layer " + i + "/" + layers.Length + " loaded...");
								}
							}
							break;
						case XmlNodeType.EndElement:
							if (reader.Name == "neural_net")
							{
								// The network is built only when the closing "neural_net" tag is
								// seen; if the stream ends before it, the network stays unchanged.
								this.Initialize(layers);
								return;
							}
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while deserializing neural net data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				// Defaults, and the error goes on to the caller
				this.Initialize(2, new int[] {2, 1}, new double[][] { new double[] {0, 0}, new double[] {0} }, new IActivationFunction[] { new ActivationFunctions.LinearFunction(), new ActivationFunctions.LinearFunction() });
				throw;
			}
		} // Deserialize
		/// <summary>
		/// Saves a neural network data to disk
		/// </summary>
		/// <param name="full_path">Path to destination file</param>
		public bool Save(string full_path)
		{
			try
			{
				// The writer is closed even when a write fails.
				using (XmlTextWriter writer = new XmlTextWriter(full_path, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					this.Serialize(writer);
					writer.WriteEndDocument();
					writer.Close();
				}
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while saving neural net data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				return false;
			}
		} // Save
		/// <summary>
		/// Loads a neural network data from disk
		/// </summary>
		/// <param name="full_path">Path to source file</param>
		public bool Load(string full_path)
		{
			try
			{
				using (XmlTextReader reader = new XmlTextReader(full_path))
				{
					reader.XmlResolver = null;
					// Deserialize falls back to defaults on unreadable network data and throws, so
					// false is returned for it.
					this.Deserialize(reader);
					reader.Close();
				}
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while loading neural net data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				return false;
			}
		} // Load
		#endregion
	} // NeuralNetwork
} // NeuralNetworks
