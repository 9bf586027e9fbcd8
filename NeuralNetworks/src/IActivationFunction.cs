using System.Xml;

namespace NeuralNetworks
{
	/// <summary>
	/// Interface defining the behaviour of a neural network activation function
	/// </summary>
	public interface IActivationFunction
	{
		#region Properties
		/// <summary>
		/// Property for the Alpha constant (generally used as a slope adjuster)
		/// </summary>
		double Alpha { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Computes the activation function output for the given input
		/// </summary>
		/// <param name="value">Input value</param>
		/// <returns>Output value</returns>
		double Compute(double value);
		/// <summary>
		/// Computes the activation function derivative in relation to its output
		/// </summary>
		/// <param name="y">Output value</param>
		/// <returns>Computed value</returns>
		double ComputeDerivateByOutput(double y);
		/// <summary>
		/// Computes the activation function derivative in relation to its input
		/// </summary>
		/// <param name="x">Input value</param>
		/// <returns>Computed value</returns>
		double ComputeDerivateByInput(double x);
		/// <summary>
		/// Writes the activation function parameters to the given XML writer
		/// </summary>
		/// <param name="writer">Data bucket</param>
		void SerializeParameters(XmlWriter writer);
		/// <summary>
		/// Reads the activation function parameters from the given XML reader
		/// </summary>
		/// <param name="reader">Data source</param>
		void DeserializeParameters(XmlReader reader);
		#endregion
	} // IActivationFunction
} // NeuralNetworks
