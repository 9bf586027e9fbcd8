using System;
using System.Globalization;
using System.Xml;

namespace NeuralNetworks.ActivationFunctions
{
	/// <summary>
	/// Represents the hyperbolic tangent activation function
	/// </summary>
	public class HyperbolicTangentFunction : IActivationFunction
	{
		/// <summary>
		/// Represents the alpha slope
		/// </summary>
		private double m_Alpha;

		/// <summary>
		/// Returns or sets the alpha value
		/// </summary>
		public double Alpha
		{
			get { return this.m_Alpha; }
			set { this.m_Alpha = value; }
		}

		/// <summary>
		/// Initializes a new hyperbolic tangent function with alpha = 1
		/// </summary>
		public HyperbolicTangentFunction() : this(1) { }
		/// <summary>
		/// Initializes a new hyperbolic tangent function with the given alpha slope
		/// </summary>
		/// <param name="alpha">Alpha slope</param>
		public HyperbolicTangentFunction(double alpha)
		{
			this.m_Alpha = alpha;
		} // HyperbolicTangentFunction
		/// <summary>
		/// Computes the hyperbolic tangent function
		/// </summary>
		/// <param name="value">Input value</param>
		/// <returns>Output value</returns>
		public double Compute(double value)
		{
			// With alpha 2 and input 0.5 the result is tanh(1), about 0.7616, so the output always
			// stays within -1 to 1.
			return Math.Tanh(this.m_Alpha * value);
		} // Compute
		/// <summary>
		/// Computes the hyperbolic tangent function derivative in relation to the function output
		/// </summary>
		/// <param name="y">Output value</param>
		/// <returns>Computed derivate value</returns>
		public double ComputeDerivateByOutput(double y)
		{
			// This expects y to be an output of Compute: since d/dx tanh(ax) = a(1 - tanh²(ax)), y
			// = 0.7616 with alpha 2 gives about 0.84.
			return this.m_Alpha * (1 - y * y);
		} // ComputeDerivateByOutput
		/// <summary>
		/// Computes the hyperbolic tangent function derivative in relation to the direct input
		/// </summary>
		/// <param name="x">Input value</param>
		/// <returns>Computed derivate value</returns>
		public double ComputeDerivateByInput(double x)
		{
			double y = Compute(x);
			return this.m_Alpha * (1 - y * y);
		} // ComputeDerivateByInput
		/// <summary>
		/// Returns informations about this hyperbolic tangent function
		/// </summary>
		/// <returns>A collection of information about this hyperbolic tangent function</returns>
		public override string ToString()
		{
			return "HyperbolicTangentFunction [" + this.m_Alpha + "]";
		} // ToString

		/// <summary>
		/// Tests for equality between this hyperbolic tangent function and the given object
		/// </summary>
		/// <param name="obj">The instance to test for equality with this hyperbolic tangent function</param>
		/// <returns>True if the two objects are equivalent, else false</returns>
		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			HyperbolicTangentFunction func = obj as HyperbolicTangentFunction;
			if (func == null) return false;
			if (this.m_Alpha != func.m_Alpha) return false;
			return true;
		} // Equals
		/// <summary>
		/// Returns the hash code of this hyperbolic tangent function
		/// </summary>
		/// <returns>A value representing the hash code of this hyperbolic tangent function</returns>
		public override int GetHashCode()
		{
			return this.m_Alpha.GetHashCode();
		} // GetHashCode

		/// <summary>
		/// Writes the hyperbolic tangent function parameters to the given XML writer
		/// </summary>
		/// <param name="writer">Data bucket</param>
		public void SerializeParameters(XmlWriter writer)
		{
			writer.WriteStartElement("parameters");
			writer.WriteAttributeString("alpha", this.m_Alpha.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		} // SerializeParameters
		/// <summary>
		/// Reads the hyperbolic tangent function parameters from the given XML reader
		/// </summary>
		/// <param name="reader">Data source</param>
		public void DeserializeParameters(XmlReader reader)
		{
			try
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							if (reader.Name == "parameters")
							{
								// Alpha is parsed in the invariant culture, the same as when it is
								// written.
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
				// Any read error resets alpha to 1 and goes on to the caller.
				this.m_Alpha = 1;
				throw;
			}
		} // DeserializeParameters
	} // HyperbolicTangentFunction
} // NeuralNetworks.ActivationFunctions
