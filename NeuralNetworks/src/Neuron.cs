using System;
using System.Globalization;
using System.Xml;
using System.Text;
using NeuralNetworks.ActivationFunctions;
using System.Common;

namespace NeuralNetworks
{
    /// <summary>
    /// Neuron class.
    /// </summary>
    /// 
    /// <remarks><para>Neuron is a basic building block of neural network. It takes a set of input values (double precision floationg
    /// point numbers), process them and produces output signal, which is also double precision floating point number.</para>
    /// 
    /// <para>Each neuron is calculates its outputs by the same rule and in general the *hidden* neurons are the same just like the
    /// *output* neurons are the same too. The difference is only in connections of the neurons. To distinguish different
    /// layers, <see cref="Layer"/> class is used, so neural networks (<see cref="NeuralNetwork"/>) represent collections
    /// of neural layers (<see cref="Layer"/>), rather than collection of neurons.</para></remarks>
    ///
    public class Neuron
    {
        /// <summary>
        /// This is the exact input length that Compute accepts. The weight array always has one
        /// more slot, for the bias.
        /// </summary>
        private int m_Synapses;                     // distances (in synapse terms) to the neurons from previous layer
        private IActivationFunction m_Function;     // activation function

        private double[] m_Weights;                 // neuron's weights
        private double m_Bias;                      // bias, if equals to 0, then non-biased neuron

        private double m_Output;                    // current output of the neuron (last computed one)

        // random numbers generator
        private static Random m_Randomizer = new Random( DateTime.Now.Millisecond );

        /// <summary>
        /// Occurs when an output state computed.
        /// </summary>
        public event OnOutputComputed OutputComputed;

        /// <summary>
        /// Occurs when an progress of I/O activity is changed.
        /// </summary>
        public event OnIOActivityProgress IOProgress;

        /// <summary>
        /// Synapses count.
        /// </summary>
        public int Synapses
        {
            get { return m_Synapses; }
        }

        /// <summary>
        /// Activation function.
        /// </summary>
        public IActivationFunction Function
        {
            get { return m_Function; }
        }

        /// <summary>
        /// Weights count.
        /// </summary>
        public int Weights
        {
            // Returns 0 while the weights are not yet set, for example after a failed load in the
            // path constructor.
            get { return ( ( m_Weights == null ) ? 0 : m_Weights.Length ); }
        }

        /// <summary>
        /// Neuron's bias.
        /// </summary>
        /// 
        /// <remarks><b>Bias</b> of this neuron. If the value is set to 0, then non-biased neuron is
        /// created.</remarks>
        /// 
        public double Bias
        {
            get { return m_Bias; }
            set { m_Bias = value; }
        }

        /// <summary>
        /// Last computed output of the neuron.
        /// </summary>
        public double Output
        {
            get { return m_Output; }
        }

        /// <summary>
        /// Neuron's weight.
        /// </summary>
        /// 
        /// <param name="index">Weight index.</param>
        /// 
        public double this[int index]
        {
            // Valid indices run from 0 to Synapses. The last index holds the weight applied to
            // Bias.
            get { return m_Weights[index]; }
            set { m_Weights[index] = value; }
        }

        /// <summary>
        /// Neuron's constructor (XML file specified).
        /// </summary>
        /// 
        /// <param name="full_path">Full path to XML file with neuron's data.</param>
        /// 
        /// <remarks><para><note>If neuron's values initialized from XML data file as described above, the instance is not
        /// considered to be fully initlaized and some methods may throw an exception before values of the instance
        /// are changed by some means (for example, by call to Deserialize(...) method).</note></para></remarks>
        ///
        public Neuron( string full_path )
        {
            try
            {
                // Any exception is only written to the console, so the neuron can be left with
                // unset fields.
                using ( XmlTextReader reader = new XmlTextReader( full_path ) )
                {
                    // DTDs are rejected, so a file that declares one fails to load.
                    reader.DtdProcessing = DtdProcessing.Prohibit;

                    // Deserialize falls back to a default neuron when it fails, and throws.
                    Deserialize( reader, null );

                    reader.Close( );
                }
            }
            catch ( Exception e )
            {
                System.Console.WriteLine( "Exception caught while creating neural net layer data.\n\tSource: " + e.Source + "\n\tMessage: " + e.Message );
            }
        }

        /// <summary>
        /// Neuron's constructor (serialization).
        /// </summary>
        /// 
        /// <param name="reader">XML reader.</param>
        /// 
        /// <remarks><para><note>If neuron's values initialized from XML data file as described above, the instance is not
        /// considered to be fully initlaized and some methods may throw an exception before values of the instance
        /// are changed by some means (for example, by call to Deserialize(...) method).</note></para></remarks>
        /// 
        public Neuron( XmlReader reader )
        {
            Deserialize( reader, null );
        }

        /// <summary>
        /// Neuron's constructor (serialization).
        /// </summary>
        /// 
        /// <param name="reader">XML reader.</param>
        /// <param name="function">Activation function.</param>
        /// 
        /// <remarks><para><note>If neuron's values initialized from XML data file as described above, the instance is not
        /// considered to be fully initlaized and some methods may throw an exception before values of the instance
        /// are changed by some means (for example, by call to Deserialize(...) method).</note></para></remarks>
        /// 
        public Neuron( XmlReader reader, IActivationFunction function )
        {
            Deserialize( reader, function );
        }

        /// <summary>
        /// Neuron's constructor.
        /// </summary>
        ///
        /// <param name="synapses">Neuron's synapses count.</param>
        /// <param name="bias">Neuron's bias.</param>
        ///
        /// <remarks><para><note>Neuron's weights are initialized with random values using uniform
        /// random numbers generator.</note></para></remarks>
        ///
        public Neuron( int synapses, double bias ) : this( synapses, bias, new LinearFunction( ) ) { }

        /// <summary>
        /// Neuron's constructor.
        /// </summary>
        /// 
        /// <remarks><para><note>Number of initial weights must be higher than specified number of neuron's synapses by one.
        /// That additional weight is applied to the bias value.</note></para></remarks>
        /// 
        /// <param name="synapses">Neuron's syanpses count.</param>
        /// <param name="bias">Neuron's bias.</param>
        /// <param name="function">Neuron's activation function.</param>
        /// <param name="weights">Neuron's initial waights.</param>
        /// 
        /// <exception cref="ArgumentException">Number of synapses must be a positive number, activation function
        /// and weights must not be null.</exception>
        /// 
        public Neuron( int synapses, double bias, IActivationFunction function, double[] weights )
        {
            // Initialize validates all arguments and copies the weights.
            Initialize( synapses, bias, function, weights );
        }

        /// <summary>
        /// Neuron's constructor.
        /// </summary>
        ///
        /// <param name="synapses">Neuron's synapses count.</param>
        /// <param name="bias">Neuron's bias.</param>
        /// <param name="function">Neuron's activation function.</param>
        /// 
        /// <remarks><para><note>Number of neuron's weights will be higher than specified number of synapses by one.
        /// That additional weights represents neuron's bias, used to adjust computed nueron's output value.
        /// The additional weights perform function of threshold (firing) value adjustment - for example if
        /// inputs of the neuron equals to zeros in this case bias value will change output of the neuron
        /// (which will be equal to <b>f(bias)</b>).</note></para></remarks>
        /// 
        /// <exception cref="ArgumentException">Number of synapses must be a positive number and activation
        /// function must not be null.</exception>
        /// 
        public Neuron( int synapses, double bias, IActivationFunction function )
        {
            Initialize( synapses, bias, function );
        }

        /// <summary>
        /// The caller's weight array is copied, so later changes to it do not affect the neuron.
        /// </summary>
        private void Initialize( int synapses, double bias, IActivationFunction function, double[] weights )
        {
            // check synapses number
            if ( synapses < 1 )
                throw new ArgumentException( "Synapses must be a strictly positive value", "synapses" );
            if ( function == null )
                throw new ArgumentException( "Function cannot be null", "function" );
            if ( weights == null )
                throw new ArgumentException( "Weights cannot be null", "weights" );

            // One weight per synapse plus one for the bias; for example, 3 synapses need 4
            // weights.
            if ( weights.Length != synapses + 1 )
                throw new ArgumentException( "Weights must be as much as neuron synapses plus bias", "weights" );

            // set group size
            m_Synapses = synapses;
            // set activation function
            m_Function = function;
            // set bias
            m_Bias = bias;
            // creaet weights
            m_Weights = new double[weights.Length];
            weights.CopyTo( m_Weights, 0 );
        }

        private void Initialize( int synapses, double bias, IActivationFunction function )
        {
            // check synapses number
            if ( synapses < 1 )
                throw new ArgumentException( "Synapses must be a strictly positive value", "synapses" );
            if ( function == null )
                throw new ArgumentException( "Function cannot be null", "function") ;

            // set group size
            m_Synapses = synapses;
            // set activation function
            m_Function = function;
            // set bias
            m_Bias = bias;

            // create weights
            m_Weights = new double[synapses + 1];

            // randomize filter
            for ( int i = 0; i < synapses + 1; i++ )
            {
                // NextDouble returns values in [0, 1), so every initial weight is non-negative.
                // The bias weight is randomized as well.
                m_Weights[i] = m_Randomizer.NextDouble( );
            }
        }

        /// <summary>
        /// Compute neuron's output value for specified input.
        /// </summary>
        ///
        /// <param name="input">Input vector.</param>
        ///
        /// <returns>Neuron's output value - result of applying activation function to specified inputs with neuron's weights.</returns>
        ///
        /// <exception cref="ArgumentException">
        /// Number of inputs does not match number of synapses.
        /// </exception>
        ///
        public double Compute( double[] input )
        {
            // A null input throws NullReferenceException rather than ArgumentException.
            if ( input.Length != m_Synapses ) throw new ArgumentException( "Inputs array length mismatch", "inputs" );

            double sum = 0;

            // loop throuth all input elements
            for ( int i = 0; i < input.Length; i++ )
            {
                // For weights {0.5, 0.2, 1}, input {2, 3} and bias 1, the sum is 1 + 0.6 + 1 = 2.6
                // before activation.
                sum += m_Weights[i] * input[i];
            }
            // adjust output with bias
            sum += m_Weights[input.Length] * m_Bias;

            // compute activation function
            m_Output = m_Function.Compute( sum );
            // fire output computed event
            m_Output = OnOutputComputed( m_Output );
            // The virtual hook may replace the output. Event handlers and the return value both
            // see the replaced value.
            if ( OutputComputed != null )
                OutputComputed( input, m_Output );

            // return output
            return m_Output;
        }

        /// <summary>
        /// Virtual event firing method. Should be ooverwritten by all neurons, which want to do any
        /// trancing of output values computed.
        /// </summary>
        /// 
        /// <param name="output">Computed output.</param>
        /// 
        /// <returns>Must return original <b>output</b> value.</returns>
        /// 
        protected virtual double OnOutputComputed( double output )
        {
            return output;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        ///
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        ///
        /// <remarks><para><note>This method overrides <see cref="System.Object.ToString()">System.Object.ToString</see>
        /// method to return some text description of the object - its type and values of weights.</note></para></remarks>
        ///
        public override string ToString( )
        {
            string res = "[";

            if ( m_Weights != null )
            {
                for ( int i = 0; i < m_Weights.Length; i++ )
                {
                    // " | " sets the bias weight apart, for example "[0.1 0.2 | 0.3] (Bias: 1)".
                    res += ( ( i == 0 ) ? "" : ( ( i == m_Synapses ) ? " | " : " " ) ) + m_Weights[i].ToString( );
                }
            }
            else
            {
                res += "NULL";
            }

            return res + "] (Bias: " + m_Bias.ToString( ) + ")\t" + m_Function.ToString( ) ;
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
        /// <b>Neuron</b> objects and their weights, bias and activation functions have the same values.</remarks>
        /// 
        public override bool Equals( object obj )
        {
            if ( obj == this ) return true;

            Neuron objNeuron = obj as Neuron;
            if ( objNeuron == null ) return false;

            // Lengths are checked first so the loop below stays inside both arrays.
            if ( objNeuron.m_Weights.Length != m_Weights.Length ) return false;
            if ( objNeuron.m_Bias != m_Bias ) return false;
            // Function equality is delegated to the function's own Equals; both sigmoid types
            // compare by alpha.
            if ( !objNeuron.m_Function.Equals( m_Function ) ) return false;

            for ( int i = 0; i < m_Weights.Length; i++ )
            {
                // Weights are compared exactly.
                if ( m_Weights[i] != objNeuron.m_Weights[i] ) return false;
            }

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
            int hashCode = 0;

            for ( int i = 0; i < m_Weights.Length; i ++ )
            {
                // The sum does not depend on order, so neurons with permuted weights share a hash
                // code. This is consistent with Equals, which fails for them.
                hashCode += m_Weights[i].GetHashCode( );
            }
            hashCode += m_Function.GetHashCode( ) + m_Bias.GetHashCode( );

            return hashCode;
        }

        /// <summary>
        /// Serialize neuron.
        /// </summary>
        /// 
        /// <param name="writer">XML writer.</param>
        /// <param name="function_also">Specifies, if function must be serialized also: <b>true</b> - serialize the function,
        /// <b>false</b> - do not serialize the function.</param>
        /// 
        /// <remarks><para><note>The value of <b>function_also</b> parameter must match the actual situation of
        /// the calling layer serialization method.</note></para></remarks>
        /// 
        public void Serialize( XmlWriter writer, bool function_also )
        {
            writer.WriteStartElement( "neuron" );

            // "inputs" becomes Synapses on load, and "weights" is the count that Deserialize uses
            // to size its array.
            writer.WriteAttributeString( "inputs", m_Synapses.ToString( ) );
            // Numbers are written in the invariant culture, which Deserialize also reads.
            writer.WriteAttributeString( "bias", m_Bias.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "weights", m_Weights.Length.ToString( ) );

            if ( IOProgress != null )
                IOProgress( "Neuron main data saved..." );

            // function
            if ( function_also )
            {
                writer.WriteStartElement( "function" );

                // The type name is written without its assembly. On load, Type.GetType resolves
                // such a name only from the calling assembly or mscorlib.
                writer.WriteAttributeString( "type", m_Function.GetType( ).ToString( ) );
                m_Function.SerializeParameters( writer );

                writer.WriteEndElement( );

                if ( IOProgress != null )
                    IOProgress( "Neuron function saved..." );
            }

            // weights
            for ( int i = 0; i < m_Weights.Length; i++ )
            {
                writer.WriteStartElement( "weight" );

                writer.WriteAttributeString( "value", m_Weights[i].ToString( CultureInfo.InvariantCulture ) );
                // The bias weight is marked, but Deserialize ignores the mark and relies on
                // element order alone.
                if ( i == m_Synapses )
                {
                    writer.WriteAttributeString( "is_bias_weight", true.ToString( ) );
                }

                writer.WriteEndElement( );

                if ( IOProgress != null )
                    IOProgress( "Neuron weight " + ( i + 1 ).ToString( ) + "/" + m_Weights.Length.ToString( ) + " saved..." );
            }

            writer.WriteEndElement( );
        }

        /// <summary>
        /// Deserialize neuron.
        /// </summary>
        /// 
        /// <param name="reader">XML reader.</param>
        /// 
        /// <remarks>The method initializes the values of neuron using serialized data from XML
        /// data file. If the method doesn't fail, it means that the instance is ready to use, otherwise
        /// the instance is not initialized.</remarks>
        /// 
        public void Deserialize( XmlReader reader )
        {
            Deserialize( reader, null );
        }

        /// <summary>
        /// Deserialize neuron.
        /// </summary>
        /// 
        /// <param name="reader">XML reader.</param>
        /// <param name="function">Activation function. The value is ignored when neuron data saved with
        /// serialization methods with function also parameter set to <b>true</b>.</param>
        /// 
        /// <remarks><para><note>If the function is specified externally (<b>function</b> is not <b>null</b>), the parameter
        /// is ignored when neuron data saved with serialization methods with function also parameter set to
        /// <b>true</b>.</note></para>
        /// 
        /// <para>The method initializes the values of neuron using serialized data from XML
        /// data file. If the method doesn't fail, it means that the instance is ready to use, otherwise
        /// the instance is not initialized.</para></remarks>
        /// 
        public void Deserialize( XmlReader reader, IActivationFunction function )
        {
            try
            {
                // If no "neuron" element is found, these defaults fail Initialize's checks and
                // lead to the fallback in the catch.
                int synapses = 0;
                double bias = 0;
                double[] weights = null;
                int weights_counter = 0;

                while ( reader.Read( ) )
                {
                    switch ( reader.NodeType )
                    {
                        case XmlNodeType.Element:

                            if ( reader.Name == "neuron" )
                            {
                                synapses = int.Parse( reader["inputs"] );
                                bias = double.Parse( reader["bias"], CultureInfo.InvariantCulture );
                                // The array is sized from the attribute. More "weight" elements
                                // than this count overflow the array and end in the catch.
                                weights = new double[int.Parse( reader["weights"] )];

                                if ( IOProgress != null )
                                    IOProgress( "Neuron main data loaded..." );
                            }
                            else if ( reader.Name == "weight" )
                            {
                                // A "weight" element that comes before "neuron" finds weights null
                                // and throws, which is handled by the catch.
                                weights[weights_counter] = double.Parse( reader["value"], CultureInfo.InvariantCulture );
                                weights_counter++;

                                if ( IOProgress != null )
                                    IOProgress( "Neuron weight " + weights_counter.ToString( ) + "/" + weights.Length.ToString( ) + " loaded..." );
                            }
                            else if ( ( reader.Name == "function" ) && ( function == null ) )
                            {
                                // Type.GetType returns null for unknown names, and the check below
                                // turns that into an exception.
                                Type tp = Type.GetType( reader["type"] );

                                // only concrete activation function types may be created
                                if ( ( tp == null ) || tp.IsAbstract || !typeof( IActivationFunction ).IsAssignableFrom( tp ) )
                                    throw new ArgumentException( "Unsupported activation function type", "type" );

                                // get the parameterless constructor
                                System.Reflection.ConstructorInfo constructor = tp.GetConstructor( Type.EmptyTypes );
                                if ( constructor == null )
                                    throw new ArgumentException( "Activation function type has no parameterless constructor", "type" );

                                // Only the parameterless constructor is used, so parameters must
                                // come from the XML alone.
                                function = (IActivationFunction) constructor.Invoke( null );

                                // deserialize function
                                function.DeserializeParameters( reader );

                                if ( IOProgress != null )
                                    IOProgress( "Neuron function loaded..." );
                            }
                            break;

                        case XmlNodeType.EndElement:

                            if ( reader.Name == "neuron" )
                            {
                                // Initialize re-checks that the weight count equals inputs + 1. A
                                // mismatch throws here and lands in the catch.
                                Initialize( synapses, bias, ( function != null ) ? function : new LinearFunction( ), weights );
                                return;
                            }
                            break;
                    }
                }
            }
            catch ( Exception e )
            {
                System.Console.WriteLine( "Exception caught while deserializing neuron data.\n" +
                    "\tSource: " + e.Source + "\n\tMessage: " + e.Message );

                // if something faileed, just create neuron with 1 input, no bias, and linear activation function,
                // and let the caller know
                Initialize( 1, 0, ( function != null ) ? function : new LinearFunction( ) );
                throw;
            }
        }

        /// <summary>
        /// Save neuron to XML file.
        /// </summary>
        /// 
        /// <param name="full_path">Full path to file to save neuron's data to.</param>
        /// 
        /// <returns>Returns <b>true</b> if the neuron data were successfully saved to
        /// specified file and <b>false</b> otherwise.</returns>
        /// 
        public bool Save( string full_path )
        {
            try
            {
                // An existing file at full_path is overwritten; the writer is closed even when a
                // write fails.
                using ( XmlTextWriter writer = new XmlTextWriter( full_path, Encoding.UTF8 ) )
                {
                    writer.Formatting = Formatting.Indented;
                    // write document
                    writer.WriteStartDocument( );

                    // serialize
                    this.Serialize( writer, true );

                    // write end of document
                    writer.WriteEndDocument( );
                    // close
                    writer.Close( );
                }
                // True only when writing and closing both completed without an exception.
                return true;
            }
            catch ( Exception e )
            {
                System.Console.WriteLine( "Exception caught while saving neural net neuron data.\n" +
                    "\tSource: " + e.Source + "\n\tMessage: " + e.Message );
            }

            return false;
        }

        /// <summary>
        /// Load neuron from specified XML file.
        /// </summary>
        /// 
        /// <param name="full_path">Full path to XML file to load neuron's data from.</param>
        /// 
        /// <returns>Returns <b>true</b> if the neuron data were successfully loaded from
        /// file or <b>false</b> otherwise.</returns>
        /// 
        public bool Load( string full_path )
        {
            try
            {
                using ( XmlTextReader reader = new XmlTextReader( full_path ) )
                {
                    // DTDs are rejected, so a file that declares one fails to load.
                    reader.DtdProcessing = DtdProcessing.Prohibit;

                    // deserialze
                    this.Deserialize( reader, null );

                    // close
                    reader.Close( );
                }
                // When Deserialize fails it falls back to a default neuron and throws, so false is
                // returned below.
                return true;
            }
            catch ( Exception e )
            {
                System.Console.WriteLine( "Exception caught while loading neural net layer data.\n" +
                    "\tSource: " + e.Source + "\n\tMessage: " + e.Message );
            }

            return false;
        }
    }
}
