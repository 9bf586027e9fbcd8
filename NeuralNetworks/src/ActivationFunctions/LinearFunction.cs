using System;
using System.Globalization;
using System.Xml;

namespace NeuralNetworks.ActivationFunctions
{
	/// <summary>
	/// Represents the linear activation function
	/// </summary>
	public class LinearFunction : IActivationFunction
	{
		/// <summary>
		/// Represents the alpha slope value
		/// </summary>
		private double m_Alpha;

		/// <summary>
		/// Returns or sets the alpha slope value
		/// </summary>
		public double Alpha
		{
			get { return this.m_Alpha; }
			set { this.m_Alpha = value; }
		}

		/// <summary>
		/// Initializes a new linear activation function with alpha slope equal to 1
		/// </summary>
		public LinearFunction() : this(1) { }
		/// <summary>
		/// Initializes a new linear activation function with the given parameter
		/// </summary>
		/// <param name="alpha">Alpha slope value</param>
		public LinearFunction(double alpha)
		{
			this.m_Alpha = alpha;
		} // LinearFunction
		/// <summary>
		/// Computes the linear function
		/// </summary>
		/// <param name="value">Input value</param>
		/// <returns>Output value</returns>
		public double Compute(double value)
		{
			// With alpha 2, an input of 3 gives 6; the derivative is alpha whatever the input or
			// output.
			return this.m_Alpha * value;
		} // Compute
		/// <summary>
		/// Computes the linear function derivative in relation to the function output
		/// </summary>
		/// <param name="y">Output value</param>
		/// <returns>Computed derivate value</returns>
		public double ComputeDerivateByOutput(double y)
		{
			return this.m_Alpha;
		} // ComputeDerivateByOutput
		/// <summary>
		/// Computes the linear function derivative in relation to the direct input
		/// </summary>
		/// <param name="x">Input value</param>
		/// <returns>Computed derivate value</returns>
		public double ComputeDerivateByInput(double x)
		{
			return this.m_Alpha;
		} // ComputeDerivateByInput
		/// <summary>
		/// Returns informations about this linear function
		/// </summary>
		/// <returns>A collection of information about this linear function</returns>
		public override string ToString()
		{
			return "LinearFunction [" + this.m_Alpha + "]";
		} // ToString
		
		/// <summary>
		/// Tests for equality between this linear function and the given object
		/// </summary>
		/// <param name="obj">The instance to test for equality with this linear function</param>
		/// <returns>True if the two objects are equivalent, else false</returns>
		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			LinearFunction func = obj as LinearFunction;
			if (func == null) return false;
			if (this.m_Alpha != func.m_Alpha) return false;
			return true;
		} // Equals
		/// <summary>
		/// Returns the hash code of this linear function
		/// </summary>
		/// <returns>A value representing the hash code of this linear function</returns>
		public override int GetHashCode()
		{
			return this.m_Alpha.GetHashCode();
		} // GetHashCode

		/// <summary>
		/// Writes the linear function parameters to the given XML writer
		/// </summary>
		/// <param name="writer">Data bucket</param>
		public void SerializeParameters(XmlWriter writer)
		{
			writer.WriteStartElement("parameters");
			// Alpha is written in the invariant culture, and double.Parse reads it back the same
			// way, so a file loads under any culture.
			writer.WriteAttributeString("alpha", this.m_Alpha.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		} // SerializeParameters
		/// <summary>
		/// Reads the linear function parameters from the given XML reader
		/// </summary>
		/// <param name="reader">Data source</param>
		public void DeserializeParameters(XmlReader reader)
		{
			try
			{
				// This reads forward to the first "parameters" element, so if it is missing it
				// consumes the rest of the stream, including the layer's neurons.
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							if (reader.Name == "parameters")
							{
								this.m_Alpha = double.Parse(reader["alpha"], CultureInfo.InvariantCulture);
								return;
							}
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception caught while loading activation function data.\n\tSource: " + ex.Source + "\n\tMessage: " + ex.Message);
				// A missing or unparsable alpha resets the slope to 1 and fails the load.
				this.m_Alpha = 1;
				throw;
			}
		} // DeserializeParameters
	} // LinearFunction
} // NeuralNetworks.ActivationFunctions
