using System;
using System.Globalization;
using System.Xml;

namespace NeuralNetworks.ActivationFunctions
{
    /// <summary>
    /// Bipolar sigmoid activation function.
    /// </summary>
    /// 
    /// <remarks><para>The class represents bipolar sigmoid function, which has the following general equation:
    /// <code lang="none">
    ///                 2
    /// f(x) = 2 * ------------ - 1 = -1 + ------------
    ///             1 + exp(-ax)          1 + exp(-ax)
    /// </code></para>
    /// 
    /// <para>Sample bipolar sigmoid function's graph is shown below:</para>
    /// <img src="img/neuro/bipolar_sigmoid.bmp" width="242" height="172" />
    /// 
    /// <para>Derivative of bipolar sigmoid function in this case equals to:</para>
    /// <code>
    /// f'(x) = 0.5 * a * (1 - f(x)^2)
    /// </code>
    /// 
    /// <para><note>The function is an approximation of signed function:
    /// <code>
    ///          |  1,  if x >= 0
    /// f(x) = { 
    ///          | -1,  if x &lt; 0
    /// </code>
    /// and becomes equal to the last one in the case of sharp slope (uppper bound
    /// of <b>Alpha</b> tends to infinity).</note></para>
    /// </remarks>
    /// 
    public class BipolarSigmoidFunction : IActivationFunction
    {
        private double m_Alpha;

        /// <summary>
        /// Sigmoid's alpha value.
        /// </summary>
        /// 
        /// <remarks><para>The value determine steepness (slope) of the function.
        /// The greater is the value, the steeper is slope.</para></remarks>
        /// 
        public double Alpha
        {
            get
            {
                return m_Alpha;
            }
            set
            {
                if ( value <= 0 ) throw new ArgumentException( "Alpha value must be strictly positive", "alpha" );

                m_Alpha = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BipolarSigmoidFunction"/> class.
        /// </summary>
        public BipolarSigmoidFunction( ) : this( 1 ) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BipolarSigmoidFunction"/> class.
        /// </summary>
        ///
        /// <param name="alpha">Sigmoid's alpha value.</param>
        /// 
        /// <exception cref="ArgumentException">Alpha must be strictly positive.</exception>
        ///
        public BipolarSigmoidFunction( double alpha )
        {
            // Same check as the Alpha setter.
            if ( alpha <= 0 ) throw new ArgumentException( "Alpha value must be strictly positive", "alpha" );

            m_Alpha = alpha;
        }

        /// <summary>
        /// Calculates function value.
        /// </summary>
        ///
        /// <param name="value">Function input value.</param>
        ///
        /// <returns>Function output value, <b>f(x)</b>.</returns>
        ///
        public double Compute( double value )
        {
            // This is equal to 2 / (1 + exp(-ax)) - 1 and lies in (-1, 1). For example, x = 0
            // gives 0. When -alpha * value is large, Exp overflows to infinity and the result
            // approaches -1.
            return 2d * ( 1d / ( 1d + Math.Exp( -m_Alpha * value ) ) - 0.5 );
        }

        /// <summary>
        /// Calculates derivative (<b>f'(x)</b>).
        /// </summary>
        ///
        /// <param name="y">Function output value - <b>y = f(x)</b>.</param>
        ///
        /// <returns>Function derivative, <b>f'(x)</b>.</returns>
        ///
        /// <remarks><para><note>The method assumes that the function output is already computed and it is known.</note></para></remarks>
        ///
        public double ComputeDerivateByOutput( double y )
        {
            // Expects the output y, not the input x. With alpha 1, y = 0 gives 0.5, and y = ±1
            // gives 0.
            return 0.5 * m_Alpha * ( 1 - y * y );
        }

        /// <summary>
        /// Calculates derivative (<b>f'(x)</b>).
        /// </summary>
        ///
        /// <param name="x">Function input value - <b>x</b>.</param>
        ///
        /// <returns>Function derivative, <b>f'(x)</b>.</returns>
        ///
        /// <remarks><para><note>The method assumes that the derivative is calculated based on function
        /// input and it is computed each time.</note></para></remarks>
        ///
        public double ComputeDerivateByInput( double x )
        {
            // Recomputes f(x) on every call. Prefer ComputeDerivateByOutput when the output is
            // already known.
            double fx = Compute( x );
            return 0.5 * m_Alpha * ( 1 - fx * fx );
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        ///
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        ///
        /// <remarks><para><note>This method overrides <see cref="System.Object.ToString()">System.Object.ToString</see>
        /// method to return some text description of the function - its type and value of alpha.</note></para></remarks>
        ///
        public override string ToString( )
        {
            return "BipolarSigmoidFunction [" + m_Alpha.ToString( ) + "]";
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// 
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// 
        /// <returns>
        /// <see langword="true" /> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <see langword="false" />.
        /// </returns>
        /// 
        /// <remarks>The method returns true if two objects (<b>obj</b> and this instance) both are
        /// <b>BipolarSigmoidFunction</b> objects and their <b>Alpha</b> values are equal.</remarks>
        /// 
        public override bool Equals( object obj )
        {
            // Returns true for the same reference without comparing any fields.
            if ( this == obj ) return true;

            BipolarSigmoidFunction objBipolarSigmoid = obj as BipolarSigmoidFunction;
            if ( objBipolarSigmoid == null ) return false;
            // Alpha values are compared exactly, so two values that differ only by rounding are
            // not equal.
            if ( m_Alpha != objBipolarSigmoid.m_Alpha ) return false;

            return true;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        ///
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        ///
        /// <remarks><para><note>This method overrides <see cref="System.Object.GetHashCode()">System.Object.GetHashCode</see>
        /// method to return a hash code of this instance.</note></para></remarks>
        ///
        public override int GetHashCode( )
        {
            return m_Alpha.GetHashCode( );
        }

        /// <summary>
        /// Serialize activation function.
        /// </summary>
        /// 
        /// <param name="writer">XML writer.</param>
        /// 
        public void SerializeParameters( XmlWriter writer )
        {
            writer.WriteStartElement( "parameters" );

            // Alpha is written in the invariant culture, which DeserializeParameters also reads, so
            // a file loads under any culture.
            writer.WriteAttributeString( "alpha", m_Alpha.ToString( CultureInfo.InvariantCulture ) );

            writer.WriteEndElement( );
        }

        /// <summary>
        /// Deserialize activation function.
        /// </summary>
        /// 
        /// <param name="reader">XML reader.</param>
        /// 
        public void DeserializeParameters( XmlReader reader )
        {
            try
            {
                // Reads forward from the reader's current position until the first "parameters"
                // element and skips every other node. The reader is left on that element.
                while ( reader.Read( ) )
                {
                    switch ( reader.NodeType )
                    {
                        case XmlNodeType.Element:

                            if ( reader.Name == "parameters")
                            {
                                // A missing "alpha" attribute passes null to double.Parse, which
                                // throws and lands in the catch below.
                                m_Alpha = double.Parse( reader["alpha"], CultureInfo.InvariantCulture );
                                return;
                            }
                            break;
                    }
                }
            }
            catch ( Exception e )
            {
                System.Console.WriteLine( "Exception caught while loading activation function data.\n\tSource: " + e.Source + "\n\tMessage: " + e.Message );
                // On any failure alpha falls back to 1 and the exception goes on to the caller,
                // so loading fails.
                m_Alpha = 1;
                throw;
            }
        }
    }
}
