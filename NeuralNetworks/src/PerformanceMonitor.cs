/*
 * Measures a network's precision and recall on labelled positive and negative samples. The
 * constructor leaves every count and ratio null, and the read-only properties expose them. Compute
 * runs each sample through the network and measures the Euclidean distance from its expected
 * output. It then checks that distance against a threshold to fill the counts, and derives the two
 * ratios from them.
 */
using NeuralNetworks.Utilities;
namespace NeuralNetworks
{
    /// <summary>
    /// PerformanceMonitor class.
    /// </summary>
    public class PerformanceMonitor
    {
        // neural network
        private NeuralNetwork m_Network = null;

        /// <summary>
        /// These stay null until Compute runs, and each call to Compute resets the counts to zero
        /// first.
        /// </summary>
        private int? m_TruePositives = null, m_FalsePositives = null, m_FalseNegatives = null;
        private double? m_Precision = null, m_Recall = null;


        public double? Precision
        {
            get { return m_Precision; }
        }


        public double? Recall
        {
            get { return m_Recall; }
        }


        public int? FalsePositives
        {
            get { return m_FalsePositives; }
        }


        public int? TruePositives
        {
            get { return m_TruePositives; }
        }


        public int? FalseNegatives
        {
            get { return m_FalseNegatives; }
        }


        public PerformanceMonitor( NeuralNetwork net )
        {
            m_Network = net;
            m_Precision = null;
            m_Recall = null;
            m_FalsePositives = null;
            m_TruePositives = null;
            m_FalseNegatives = null;
        }


        public void Compute( double[][] positive_inputs, double[][] negative_inputs, double[][] positive_outputs, double[][] negative_outputs, double threshold )
        {
            this.m_TruePositives = 0;
            this.m_FalsePositives = 0;
            this.m_FalseNegatives = 0;
            
            double[] output;
            double diff;

            // true positives
            for ( int i = 0; i < positive_inputs.Length; i++ )
            {
                // positive_outputs must have at least as many rows as positive_inputs, since it is
                // indexed by the same i.
                output = m_Network.Compute( positive_inputs[i] );
                diff = NeuralNetworks.Utilities.Arrays.ComputeDistance( output, positive_outputs[i] );

                // A distance exactly equal to the threshold counts as a false negative.
                if ( diff < threshold )
                    m_TruePositives++;
                else
                    m_FalseNegatives++;
            }

            // false positives
            for ( int i = 0; i < negative_inputs.Length; i++ )
            {
                output = m_Network.Compute( negative_inputs[i] );
                diff = NeuralNetworks.Utilities.Arrays.ComputeDistance( output, negative_outputs[i] );

                // Negative samples only add false positives, and a distance equal to the threshold
                // adds nothing.
                if ( diff > threshold )
                    m_FalsePositives++;
            }

            // The sum is stored first and then divided, giving a double. For example, 3 true and 1
            // false positives give 3 / 4 = 0.75. With no positives at all, the result is positive
            // infinity.
            m_Precision = m_TruePositives + m_FalsePositives;
            if ( m_Precision != 0 )
                m_Precision = m_TruePositives / m_Precision;
            else
                m_Precision = double.PositiveInfinity;

            // Recall follows the same steps. For example, 3 true positives and 2 false negatives
            // give 3 / 5 = 0.6.
            m_Recall = m_TruePositives + m_FalseNegatives;
            if ( m_Recall != 0 )
                m_Recall = m_TruePositives / m_Recall;
            else
                m_Recall = double.PositiveInfinity;
        }
    }
}
