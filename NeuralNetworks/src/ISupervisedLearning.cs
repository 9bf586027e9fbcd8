namespace NeuralNetworks
{
	/// <summary>
	/// Interface defining the behavior of a neural network supervised learning algorithm
	/// </summary>
	public interface ISupervisedLearning
	{
		#region Properties
		/// <summary>
		/// Property holding the Momentum learning constant
		/// </summary>
		double Momentum { get; }
		/// <summary>
		/// Property holding each layer learning constant
		/// </summary>
		double[] LearningRates { get; }
		/// <summary>
		/// Property holding the error limit for convergence
		/// </summary>
		double ErrorLimit { get; }
		/// <summary>
		/// Property holding whether the algorithm is converged (as requested) or not
		/// </summary>
		bool Converged { get; }
		#endregion

		#region Methods
		/// <summary>
		/// Performs the learning process on a neural network towards a known training set
		/// </summary>
		/// <param name="input">Learning set input</param>
		/// <param name="output">Learning set output</param>
		/// <param name="epochs">The maximum number of allowed epochs (used to stop the algorithm)</param>
		/// <param name="cycles">The number of performed epochs</param>
		/// <returns>Resulting error</returns>
		double Train(double[][] input, double[][] output, int epochs, out int cycles);
		#endregion
	} // ISupervisedLearning
} // NeuralNetworks
