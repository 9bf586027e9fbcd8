using System;

namespace NeuralNetworks.Utilities
{
    /// <summary>
    /// Console output
    /// </summary>
    static public class Output
    {
        // Array of arbitrary length to string using default separator for elements
        static public string Format( double[] data )
        {
            // With the defaults, {1, 2, 3} formats as "[1 2 3]".
            return Format( data, " ", "[", "]" );
        }

        // Array of arbitrary length to string using specified separator for elements and beginning and end
        static public string Format( double[] data, string separator, string beginning, string end )
        {
            string res = beginning;

            if ( data != null )
            {
                for ( int i = 0 ; i < data.Length ; i++ )
                {
                    // The separator is written only between elements, so an empty array formats as
                    // just beginning + end, for example "[]".
                    res += ( ( i == 0 ) ? "" : separator ) + data[i].ToString( );
                }
            }
            else
            {
                // A null array prints as "NULL" between the delimiters, which keeps it
                // distinguishable from an empty array.
                res += "NULL";
            }

            return res + end;
        }
    }
}
