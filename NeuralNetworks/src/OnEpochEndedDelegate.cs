/*
 * Declares a callback signature that takes one double error and returns nothing.
 */
namespace NeuralNetworks
{
	public delegate void OnEpochEndedDelegate(double error);
}
