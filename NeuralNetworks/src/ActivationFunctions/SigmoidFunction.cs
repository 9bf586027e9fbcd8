using System;
using System.Globalization;
using System.Xml;

namespace NeuralNetworks.ActivationFunctions
{
    /// <summary>
    /// Sigmoid activation function.
    /// </summary>
     ///
    /// <remarks><para>The class represents sigmoid activation function with the next
    /// equations:
    /// <code lang="none">
    ///                        1
    /// f(x) = ------------------------------
    ///          1 + exp(-alpha * x)
    /// 
    ///               alpha * exp(-alpha * x)
    /// f'(x) = ------------------------------- = alpha * f(x) * (1 - f(x))
    ///          (1 + exp(-alpha * x))^2
    /// </code></para>
    /// 
    /// <para>Graph of the function (<b>alpha</b> equals to <b>4</b>):</para>
    /// <img src="img/neuro/sigmoid.bmp" width="242" height="170" />
    /// </remarks>
    ///
    public class SigmoidFunction : IActivationFunction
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
        /// Initializes a new instance of the <see cref="SigmoidFunction"/> class.
        /// </summary>
        public SigmoidFunction( ) : this( 1 ) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SigmoidFunction"/> class.
        /// </summary>
        ///
        /// <param name="alpha">Sigmoid's alpha value.</param>
        /// 
        /// <exception cref="ArgumentException">Alpha must be strictly positive.</exception>
        ///
        public SigmoidFunction( double alpha )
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
            // The result lies in (0, 1), and x = 0 gives 0.5. A large negative alpha * value makes
            // Exp overflow to infinity, and the result goes to 0.
            return ( 1d / ( 1d + Math.Exp( -m_Alpha * value ) ) );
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
            // Expects the output y, not x. With alpha 1, y = 0.5 gives the maximum of 0.25, and y
            // = 0 or 1 gives 0.
            return m_Alpha * y * ( 1.0 - y );
        }

        /// <summary>
        /// Calculates derivative (<b>f'(x)</b>).
        /// </summary>
        ///
        /// <param name="x">Function input value - <b>x</b>.</param>
        ///
        /// <returns>Function derivative, <b>f'(x)</b>.</returns>
        ///
        /// <remarks><note>The method assumes that the derivative is calculated based on function
        /// input and it is computed each time.</note></remarks>
        ///
        public double ComputeDerivateByInput( double x )
        {
            // Recomputes f(x) on every call. Prefer ComputeDerivateByOutput when the output is
            // already known.
            double fx = Compute( x );
            return m_Alpha * fx * ( 1.0 - fx );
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
            return "SigmoidFunction [" + m_Alpha.ToString( ) + "]";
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
        /// <b>SigmoidFunction</b> objects and their <b>Alpha</b> values are equal.</remarks>
        /// 
        public override bool Equals( object obj )
        {
            // Returns true for the same reference without comparing any fields.
            if ( this == obj ) return true;

            SigmoidFunction objSigmoid = obj as SigmoidFunction;
            if ( objSigmoid == null ) return false;
            // Alpha values are compared exactly, so two values that differ only by rounding are
            // not equal.
            if ( m_Alpha != objSigmoid.m_Alpha ) return false;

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

            // Alpha is written in the invariant culture, which loading also reads, so a file loads
            // under any culture.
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
                // Reads forward from the reader's current position to the first "parameters"
                // element and skips everything before it.
                while ( reader.Read( ) )
                {
                    switch ( reader.NodeType )
                    {
                        case XmlNodeType.Element:

                            if ( reader.Name == "parameters" )
                            {
                                // A missing "alpha" attribute makes double.Parse throw, which is
                                // handled by the catch below.
                                m_Alpha = double.Parse( reader["alpha"], CultureInfo.InvariantCulture );
                                return;
                            }
                            break;
                    }
                }
            }
            catch ( Exception e )
            {
                System.Console.WriteLine( "Exception caught while loading activation function data.\n" +
                    "\tSource: " + e.Source + "\n\tMessage: " + e.Message );
                // On failure alpha falls back to 1 and the exception goes on to the caller, so
                // loading fails.
                m_Alpha = 1;
                throw;
            }
        }
    }
}
