using System;
using System.Common;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace NeuralNetworks
{
	/// <summary>
	/// Represents a formal neural network layer
	/// </summary>
	public class Layer
	{
		#region Events
		/// <summary>
		/// Raised any time a Compute method is executed
		/// </summary>
		[field: NonSerialized()]
		public event OnOutputsComputed OutputsComputed;
		/// <summary>
		/// Raised any time some I/O activity (such as deserializing or serializing of the neural net (or layer) from/to a stream) makes some progress
		/// </summary>
		[field: NonSerialized()]
		public event OnIOActivityProgress IOProgress;
		#endregion
		#region Fields
		/// <summary>
		/// Represents the total number of neurons in this layer
		/// </summary>
		private int m_TotNeurons;
		/// <summary>
		/// Represents the number of synapses of each neuron of this layer
		/// </summary>
		private int m_NeuronsSynapses;
		/// <summary>
		/// Represents the output of this layer
		/// </summary>
		private double[] m_Output;
		/// <summary>
		/// Represents the activation function for each neuron
		/// </summary>
		private IActivationFunction m_Function;
		/// <summary>
		/// Represents the list of neurons in this layer
		/// </summary>
		private Neuron[] m_Neurons;
		#endregion

		#region Accessors
		/// <summary>
		/// Returns the number of synapses of each neuron of this layer
		/// </summary>
		public int NeuronsSynapses
		{
			get { return this.m_NeuronsSynapses; }
		}
		/// <summary>
		/// Returns the output of this layer
		/// </summary>
		public double[] Output
		{
			get { return this.m_Output; }
		}
		/// <summary>
		/// Returns the activation function used by each neuron
		/// </summary>
		public IActivationFunction Function
		{
			get { return this.m_Function; }
		}
		/// <summary>
		/// Returns the number of neurons of this layer
		/// </summary>
		public int Neurons
		{
			get { return (this.m_Neurons == null) ? 0 : this.m_Neurons.Length; }
		}
		/// <summary>
		/// Returns the i-th neuron of this neural net layer
		/// </summary>
		public Neuron this[int index]
		{
			get { return this.m_Neurons[index]; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes this neural net layer with the neural net layer data within the given file
		/// </summary>
		/// <param name="full_path">Path to layer data file</param>
		public Layer(string full_path)
		{
			try
			{
				using (XmlTextReader reader = new XmlTextReader(full_path))
				{
					reader.XmlResolver = null;
					this.Deserialize(reader);
					reader.Close();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while creating neural net layer data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
			}
		} // Layer
		/// <summary>
		/// Initializes a new neural network layer with the given serialized layer data
		/// </summary>
		/// <param name="reader">XML reader containing layer data</param>
		public Layer(XmlReader reader)
		{
			this.Deserialize(reader);
		} // Layer
		/// <summary>
		/// Initializes a new neural network layer with the given parameters
		/// </summary>
		/// <param name="neurons_synapses">Number of synapses of each neuron</param>
		/// <param name="neurons">Number of neurons in this layer</param>
		/// <param name="biases">Biases array</param>
		/// <param name="function">Activation function</param>
		/// <exception cref="ArgumentException">This exception arises when an invalid argument (such as negative neurons_synapses, biases array length different from neurons, a null neurons array, a null function) was supplied</exception>
		public Layer(int neurons_synapses, int neurons, double[] biases, IActivationFunction function)
		{
			this.Initialize(neurons_synapses, neurons, biases, function);
		} // Layer
		#endregion

		#region Methods
		/// <summary>
		/// Initializes this neural net layer
		/// </summary>
		/// <param name="neurons">Neurons to use</param>
		/// <param name="function">Function to use</param>
		/// <exception cref="ArgumentException">This exception arises when an invalid argument (such as null parameters) is supplied</exception>
		private void Initialize(Neuron[] neurons, IActivationFunction function)
		{
			if (neurons == null)
				throw new ArgumentException("Neurons cannot be null", "neurons");
			if (function == null)
				throw new ArgumentException("Function cannot be null", "function");
			this.m_TotNeurons = neurons.Length;
			// Every neuron is assumed to share the first neuron's synapse count; an empty array
			// throws IndexOutOfRangeException.
			this.m_NeuronsSynapses = neurons[0].Synapses;
			this.m_Function = function;
			this.m_Neurons = neurons;
			// The output buffer is allocated once and reused by every Compute call.
			this.m_Output = new double[neurons.Length];
		} // Initialize
		/// <summary>
		/// Initializes this neural net layer with the given parameters
		/// </summary>
		/// <param name="neurons_synapses">Number of synapses of each neuron</param>
		/// <param name="neurons">Number of neurons in this layer</param>
		/// <param name="biases">Biases array</param>
		/// <param name="function">Activation function</param>
		/// <exception cref="ArgumentException">This exception arises when an invalid argument (such as negative neurons_synapses, biases array length different from neurons, a null neurons array, a null function) was supplied</exception>
		private void Initialize(int neurons_synapses, int neurons, double[] biases, IActivationFunction function)
		{
			// Check params
			if (neurons_synapses < 1)
				throw new ArgumentException("Neurons synapses must be a strictly positive value", "neurons_synapses");
			if (neurons < 1)
				throw new ArgumentException("There must be at least 1 neuron", "neurons");
			// A null biases array throws NullReferenceException here rather than
			// ArgumentException.
			if (neurons != biases.Length)
				throw new ArgumentException("Biases must be as much as layer neurons", "biases");
			if (function == null)
				throw new ArgumentException("Function cannot be null", "function");
			// Prepare neurons
			this.m_TotNeurons = neurons;
			this.m_NeuronsSynapses = neurons_synapses;
			this.m_Function = function;
			this.m_Neurons = new Neuron[neurons];
			for (int i = 0; i < neurons; i++)
				this.m_Neurons[i] = new Neuron(neurons_synapses, biases[i], function);
			this.m_Output = new double[neurons];
		} // Initialize
		/// <summary>
		/// Returns the output of this layer for the given input
		/// </summary>
		/// <param name="input">Input array</param>
		/// <returns>Output array</returns>
		public double[] Compute(double[] input)
		{
			// The input length is not checked here; NeuralNetwork.Compute validates only the first
			// layer's input.
			for (int i = 0; i < this.m_Neurons.Length; i++)
				this.m_Output[i] = this.m_Neurons[i].Compute(input);
			if (this.OutputsComputed != null)
				this.OutputsComputed(input, this.m_Output);
			return this.m_Output;
		} // Compute
		/// <summary>
		/// Returns information about this neural network layer
		/// </summary>
		/// <returns>A collection of information about this neural network layer</returns>
		public override string ToString()
		{
			string ret = "{\n";
			if (this.m_Neurons != null)
			{
				for (int i = 0; i < this.m_Neurons.Length; i++)
					ret += "\tNeuron " + i + ": " + this.m_Neurons[i] + "\n";
			}
			else
				ret += "\tNULL\n";
			ret += "} (" + this.m_Function + ")";
			return ret;
		} // ToString
		/// <summary>
		/// Tests for equality between this neural network layer and the given object
		/// </summary>
		/// <param name="obj">The instance to test for equality with this neural network layer</param>
		/// <returns>True if the two objects are equivalent, else false</returns>
		public override bool Equals(object obj)
		{
			// If the specified reference points to this object, then return true
			if (obj == this) return true;
			// Check if the specified object is not of the same type (or is null)
			Layer layer = obj as Layer;
			if (layer == null) return false;
			// Check if two neural net layer are of the same size
			if (layer.m_Neurons.Length != this.m_Neurons.Length) return false;
			// Check for equality between neurons of the same layer
			for (int i = 0; i < this.m_Neurons.Length; i++)
				if (this.m_Neurons[i].Equals(layer.m_Neurons[i]) == false) return false;
			return true;
		} // Equals
		/// <summary>
		/// Returns the hash code of this neural network layer
		/// </summary>
		/// <returns>A value representing the hash code of this neural network layer</returns>
		public override int GetHashCode()
		{
			int ret = 0;
			for (int i = 0; i < this.m_Neurons.Length; i++)
				ret += this.m_Neurons[i].GetHashCode();
			return ret;
		} // GetHashCode
		/// <summary>
		/// Serializes neural net layer data
		/// </summary>
		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("layer");
			writer.WriteStartElement("function");
			// The full type name is written so that Deserialize can resolve it with Type.GetType;
			// a type from another assembly only resolves if it can be found without an assembly
			// name.
			writer.WriteAttributeString("type", this.m_Function.GetType().ToString());
			this.m_Function.SerializeParameters(writer);
			writer.WriteEndElement();
			if (this.IOProgress != null)
				this.IOProgress("Layer function saved...");
			writer.WriteStartElement("neurons");
			// The "inputs" attribute is written but never read back; on loading, the synapse count
			// comes from the first neuron.
			writer.WriteAttributeString("inputs", this.m_NeuronsSynapses.ToString());
			writer.WriteAttributeString("count", this.m_Neurons.Length.ToString());
			for (int i = 0; i < this.m_Neurons.Length; i++)
			{
				this.m_Neurons[i].Serialize(writer, false);
				if (this.IOProgress != null)
					this.IOProgress("Layer neuron " + (i + 1) + "/" + this.m_Neurons.Length + " saved...");
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		} // Serialize
		/// <summary>
		/// Initializes a neural net layer with neural net layer data contained inside the given XML reader
		/// </summary>
		/// <param name="reader">Data source</param>
		public void Deserialize(XmlReader reader)
		{
			try
			{
				Neuron[] neurons = null;
				IActivationFunction function = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							if (reader.Name == "function")
							{
								// A missing "type" attribute makes GetType throw
								// ArgumentNullException, which triggers the default layer.
								Type type = Type.GetType(reader["type"]);
								if (type == null || !typeof(IActivationFunction).IsAssignableFrom(type))
									throw new ArgumentException("Invalid activation function type", "type");
								System.Reflection.ConstructorInfo[] constructors = type.GetConstructors();
								// The first public constructor is invoked with no arguments, so
								// that constructor must be parameterless; both built-in functions
								// declare it first.
								function = constructors[0].Invoke(null) as IActivationFunction;
								function.DeserializeParameters(reader);
								if (this.IOProgress != null)
									this.IOProgress("Layer function loaded...");
							}
							else
								if (reader.Name == "neurons")
								{
									neurons = new Neuron[int.Parse(reader["count"])];
									for (int i = 0; i < neurons.Length; i++)
									{
										// The function must already be read, because each neuron
										// is built with it; a "neurons" element that comes before
										// "function" gives the neurons a null function.
										neurons[i] = new Neuron(reader, function);
										if (this.IOProgress != null)
											this.IOProgress("Layer neuron " + i + "/" + neurons.Length + " loaded...");
									}
								}
							break;
						case XmlNodeType.EndElement:
							if (reader.Name == "layer")
							{
								// A layer element without neurons or function throws here and
								// falls back to the default layer: one neuron, one synapse, zero
								// bias, linear function; the error still reaches the caller.
								this.Initialize(neurons, function);
								return;
							}
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while deserializing neural net data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				// Initialize default
				this.Initialize(1, 1, new double[1], new ActivationFunctions.LinearFunction());
				throw;
			}
		} // Deserialize
		/// <summary>
		/// Saves a neural net layer data to disk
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
				Console.WriteLine("Exception caught while saving neural net layer data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				return false;
			}
		} // Save
		/// <summary>
		/// Loads a neural net layer data from disk
		/// </summary>
		/// <param name="full_path">Path to source file</param>
		public bool Load(string full_path)
		{
			try
			{
				using (XmlTextReader reader = new XmlTextReader(full_path))
				{
					reader.XmlResolver = null;
					this.Deserialize(reader);
					reader.Close();
				}
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while loading neural net layer data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				return false;
			}
		} // Load
		#endregion
	} // Layer
} // NeuralNetworks
