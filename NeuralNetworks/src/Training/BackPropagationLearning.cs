using System;

namespace NeuralNetworks.Training
{
    /// <summary>
    /// Back-propagation learning algorithm.
    /// </summary>
    /// 
    /// <remarks><para>The class implements neural network back-propagation learning approach, when
    /// computation is done in forward and backward directions, weights are changed in
    /// the negative derivative direction.</para>
    /// 
    /// <para>Sample usage:</para>
    /// <code>
    /// // create learning algorithm
    /// ISupervisedLearning teacher = new BackPropagationLearning( network );
    /// // loop
    /// while ( !needToStop )
    /// {
    ///     // update weights with single train iteration
    ///     double error = teacher.Train( input, output );
    ///     
    ///     // .. check maximum iterations, error and set b needToStop to true if needed
    /// }
    /// </code>
    /// 
    /// </remarks>
    ///
    public class BackPropagationLearning : ISupervisedLearning
    {
        // neural network to train
        private NeuralNetwork m_Network;
        // learning rate - it can be different for all layers
        private double[] m_LearningRates;
        // move coefficient
        private double m_Momentum;
        // error limit
        private double m_ErrorLimit = 0.1f;
        // convergeance flag
        private bool m_Converged;
        // errors
        private double[][] m_LayersErrors;
        // weights' updates
        private double[][][] m_LayersDeltaWeights;

        /// <summary>
        /// Event occured when train epoch passed by.
        /// </summary>
        public event OnEpochEndedDelegate EpochEnded;

        /// <summary>
        /// Gets the error limit; training stops when the average error of an epoch gets below it.
        /// </summary>
        public double ErrorLimit
        {
            get { return m_ErrorLimit; }
        }

        /// <summary>
        /// Gets or sets the learning rate of each layer.
        /// </summary>
        public double[] LearningRates
        {
            get { return m_LearningRates; }
            set { m_LearningRates = value; }
        }

        /// <summary>
        /// Gets or sets a move coefficient.
        /// </summary>
        /// 
        /// <remarks>The move value lies between 0 and 1.
        /// The greater value means that neural unit will be more
        /// sensitive to the recent changes, but also may be incapable to
        /// reach optimal weights.</remarks>
        /// 
        public double Momentum
        {
            get { return m_Momentum; }
            set { m_Momentum = value; }
        }

        /// <summary>
        /// Get convergeance status.
        /// </summary>
        /// 
        /// <remarks>If the value of returned property is <b>true</b>, then
        /// convergeance was reached on specified train data set.</remarks>
        /// 
        public bool Converged
        {
            get { return m_Converged; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackPropagationLearning"/> class.
        /// </summary>
        /// 
        /// <param name="net"><see cref="NeuralNetwork"/> to train.</param>
        /// <param name="momentum">Move coefficient.</param>
        /// <param name="learning_rate">Learning rate.</param>
        /// <param name="error_limit">Stop learning when the error limit is getting less than the specified vlue.</param>
        /// 
        public BackPropagationLearning( NeuralNetwork net, double momentum, double learning_rate, double error_limit )
        {
            // Every layer gets the same rate.
            double[] rates = new double[net.Layers];

            for ( int i = 0; i < net.Layers; i++ )
            {
                rates[i] = learning_rate;
            }
            // initialize
            this.Initialize( net, momentum, rates, error_limit );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackPropagationLearning"/> class.
        /// </summary>
        /// 
        /// <param name="net"><see cref="NeuralNetwork"/> to train.</param>
        /// <param name="momentum">Move coefficient.</param>
        /// <param name="learning_rates">Layers learning rates.</param>
        /// <param name="error_limit">Stop learning when the error limit is getting less than the specified vlue.</param>
        /// 
        public BackPropagationLearning( NeuralNetwork net, double momentum, double[] learning_rates, double error_limit )
        {
            // initialize
            this.Initialize( net, momentum, learning_rates, error_limit );
        }

        // Initialize learning algorithm
        private void Initialize( NeuralNetwork net, double momentum, double[] learning_rates, double error_limit )
        {
            if ( net == null )
                throw new ArgumentException( "Neural network must not be null", "net" );

            if ( learning_rates.Length != net.Layers )
                throw new ArgumentException( "Learning rates must be as many as network layers", "learning_rates" );

            m_Network = net;
            m_Momentum = momentum;
            // The array is kept by reference, so later changes by the caller affect training.
            m_LearningRates = learning_rates;
            m_ErrorLimit = error_limit;

            // initialize error and delta updates structures
            m_LayersErrors = new double[net.Layers][];
            m_LayersDeltaWeights = new double[net.Layers][][];

            // layers
            for ( int k = 0; k < net.Layers; k++ )
            {
                Layer layer = net[k];

                m_LayersErrors[k] = new double[layer.Neurons];
                m_LayersDeltaWeights[k] = new double[layer.Neurons][];

                // neurons
                for ( int n = 0; n < layer.Neurons; n++ )
                {
                    // One slot per synapse plus one for the bias. This assumes every neuron in the
                    // layer has NeuronsSynapses inputs.
                    m_LayersDeltaWeights[k][n] = new double[layer.NeuronsSynapses + 1];
                }
            }
        }

        /// <summary>
        /// Train neural network using back-propagation method.
        /// </summary>
        /// 
        /// <param name="inputs">Array of input vectors.</param>
        /// <param name="output">Desired output vector.</param>
        /// <param name="epochs">Algorithm run epochs.</param>
        /// <param name="cycles">Number of executed epochs.</param>
        /// 
        /// <returns>Returns error value - average of double squared error
        /// of last epoch.</returns>
        /// 
        /// <remarks><para>Run specified number of training epochs. Stop earlier if the algorithm is
        /// converged.</para>
        /// 
        /// <para><note>Ouput vector must contain as many elements as the last network layer.</note></para></remarks>
        /// 
        /// <exception cref="ArgumentException">Input and output vectors don't correspond to network structure.</exception>
        /// 
        public double Train( double[][] inputs, double[] output, int epochs, out int cycles )
        {
            if ( inputs == null )
                throw new ArgumentException( "Inputs must not be null", "inputs" );
            if ( output == null )
                throw new ArgumentException( "Outputs must not be null", "output" );
            if ( epochs < 1 )
                throw new ArgumentException( "Epochs must be at least 1", "epochs" );

            int epoch;
            int i;
            double error = 0;

            // reset convergence flag
            m_Converged = false;

            // iterations
            for ( epoch = 0; ( epoch < epochs ) && !m_Converged; epoch++ )
            {
                error = 0;
                
                // run for each input
                for ( i = 0; i < inputs.Length; i++ )
                {
                    // Every input is trained toward the same single output vector.
                    error += this.Train( inputs[i], output );
                }

                // average distance
                error /= inputs.Length;

                // check for convergence
                if ( error < m_ErrorLimit )
                    m_Converged = true;

                // check if epoch has ended
                if ( EpochEnded != null )
                {
                    EpochEnded( error );
                }
            }

            // Counts the epochs actually run, including the one that converged; convergence in the
            // third epoch gives 3.
            cycles = epoch;
            return error;
        }

        /// <summary>
        /// Train nerual network using back-propagation method.
        /// </summary>
        /// 
        /// <param name="inputs">Array of input vectors.</param>
        /// <param name="outputs">Array of output vectors, which must match to input vectors.</param>
        /// <param name="epochs">Algorithm run epochs.</param>
        /// <param name="cycles">Number of executed epochs.</param>
        /// 
        /// <returns>Returns error value - average of double squared error
        /// of last epoch.</returns>
        /// 
        /// <remarks><para>Run specified number of traning epochs. Stop earlier if the algorithm is
        /// converged.</para>
        /// 
        /// <para><note>Each inputs vector must have length coresponding to number of network inputs, but each
        /// output vector must have length equal to number of neurons in output layer of
        /// the network.</note></para></remarks>
        /// 
        /// <exception cref="ArgumentException">Input and output vectors don't correspond to network structure or
        ///  Inputs and Outputs arrays must have equal dimension.</exception>
        /// 
        public double Train( double[][] inputs, double[][] outputs, int epochs, out int cycles )
        {
            if ( inputs == null )
                throw new ArgumentException( "Inputs must not be null", "inputs" );
            if ( outputs == null )
                throw new ArgumentException( "Outputs must not be null", "outputs" );
            if ( inputs.Length != outputs.Length )
                throw new ArgumentException( "Outputs length must match inputs length", "outputs" );
            if ( epochs < 1 )
                throw new ArgumentException( "Epochs must be at least 1", "epochs" );

            int epoch;
            int i;
            double error = 0;

            // reset convergence flag
            m_Converged = false;

            // iterations
            for ( epoch = 0; ( epoch < epochs ) && !m_Converged; epoch++ )
            {
                error = 0;
                
                // run for each input
                for ( i = 0; i < inputs.Length; i++ )
                {
                    error += this.Train( inputs[i], outputs[i] );
                }

                // average distance
                error /= inputs.Length;

                // check for convergence
                if ( error < m_ErrorLimit )
                    m_Converged = true;

                // check if epoch has ended
                if ( EpochEnded != null )
                {
                    EpochEnded( error );
                }
            }

            cycles = epoch;
            return error;
        }

        /// <summary>
        /// Update neural network weights with single train iteration.
        /// </summary>
        /// 
        /// <param name="input">Input vector.</param>
        /// <param name="output">Desired output vector.</param>
        /// <returns>Returns summary squared error in the output layer of the network
        /// divided by the number of output neurons.</returns>
        /// 
        /// <remarks><para>Process single traine step - update weights of the network by passing
        /// specified training data. Use this method for manual control over training process.</para>
        /// 
        /// <para><note>Ouput vector must contain as many elements as the last network layer.</note></para></remarks>
        /// 
        /// <exception cref="ArgumentException">Input and output vectors don't correspond to network structure.</exception>
        /// 
        public double Train( double[] input, double[] output )
        {
            if ( input == null )
                throw new ArgumentException( "Input must not be null", "input" );
            if ( output == null )
                throw new ArgumentException( "Output must not be null", "output" );

            // check input vector
            if ( input.Length != m_Network.Inputs )
                throw new ArgumentException( "Input cannot be used as network input", "input" );

            // compute network output with temporary storage
            m_Network.Compute( input );

            // calculate summary squared error in network output layer
            double error = this.CalculateLayersErrors( output );

            // update weights
            this.CalculateWeightsUpdates( input );
            this.UpdateNetworkWeights( );

            return error;
        }

        // Calculates errors of the network layers
        private double CalculateLayersErrors( double[] expected_output )
        {
            Layer layer;
            int i, j, k;
            int last_index = m_Network.Layers - 1;
            int m;
            double error = 0;

            // loop through all neurons and calculate network error (also accumulate error in the way)
            for ( i = last_index; i >= 0; i-- )
            {
                layer = m_Network[i];
                for ( j = 0; j < layer.Neurons; j++ )
                {
                    // accumulator
                    double e;

                    // calculate error for last layer
                    if ( i == last_index )
                    {
                        // calculate difference
                        e = expected_output[j] - layer[j].Output;
                        // Only the output layer contributes to the returned squared error.
                        error += e * e;
                    }
                    else
                    {
                        e = 0;
                        for ( m = i + 1, k = 0; k < m_Network[m].Neurons; k++ )
                        {
                            // Weight j of neuron k in the next layer is the one that connects to
                            // neuron j in this layer.
                            e += m_LayersErrors[m][k] * m_Network[m][k][j];
                        }
                    }
                    
                    // calculate error derivative
                    double eDiff = layer[j].Function.ComputeDerivateByOutput( layer[j].Output );
                    // update error of the neuron
                    m_LayersErrors[i][j] = eDiff * e;
                }
            }

            // return error
            return error / m_Network.OutputLayer.Neurons;
        }

        // Calculates delta-weights
        private void CalculateWeightsUpdates( double[] input )
        {
            int i, j, k;
            Layer layer;
            double[] deltas;

            // The first layer sees the raw input, and every later layer sees the output of the
            // previous layer.
            double[] pre_input = input;

            // loop through the network
            for ( i = 0; i < m_Network.Layers; i++ )
            {
                layer = m_Network[i];

                // loop neurons of the layer
                for ( j = 0; j < layer.Neurons; j++ )
                {
                    deltas = m_LayersDeltaWeights[i][j];
                    k = layer[j].Synapses;

                    // loop through all inputs of the neuron
                    for ( int m = 0; m < layer[j].Synapses + 1; m++ )
                    {
                        // get input value
                        double y;
                        // Index Synapses is the bias slot, and its input is the neuron's Bias
                        // value.
                        if ( m != k )
                            y = m_LayersErrors[i][j] * pre_input[m];
                        else
                            y = m_LayersErrors[i][j] * layer[j].Bias;

                        // calculate delta-weight
                        deltas[m] = m_Momentum * deltas[m] + ( 1.0f - m_Momentum ) * y;

                        deltas[m] *= m_LearningRates[i];
                    }
                }

                // Layer.Output becomes the input of the next layer.
                pre_input = m_Network[i].Output;
            }
        }

        // Perform update of networks weights
        private void UpdateNetworkWeights( )
        {
            // update weights
            for ( int i = 0; i < m_Network.Layers; i++ )
            {
                Layer layer = m_Network[i];

                // update each neurn
                for ( int j = 0; j < layer.Neurons; j++ )
                {
                    for ( int k = 0; k < layer[j].Synapses + 1; k++ )
                    {
                        // Because the error is expected minus actual, a positive error raises the
                        // weights that carried a positive input.
                        layer[j][k] += m_LayersDeltaWeights[i][j][k];
                    }
                }
            }
        }
    }
}
