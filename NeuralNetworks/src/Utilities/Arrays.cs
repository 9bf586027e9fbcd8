using System;

namespace NeuralNetworks.Utilities
{
    /// <summary>
    /// Arrays utilitity functions.
    /// </summary>
    /// 
    /// <remarks>This class contains arrays floating point and vector specific utility
    /// functions.</remarks>
    /// 
    public static class Arrays
    {
        /// <summary>
        /// Create a copy of specified array.
        /// </summary>
        /// 
        /// <param name="v">Array to create a copy of.</param>
        /// 
        /// <returns>Returns a copy of specified array.</returns>
        /// 
        /// <remarks>The method creates so called deep copy of the specified array,
        /// so all sub-arrays are copied.</remarks>
        /// 
        public static double[][] DeepCopy( double[][] v )
        {
            // Each row gets its own new array, so later writes to the copy never reach v. A null v
            // or a null row throws.
            double[][] copy = new double[v.Length][];

            for ( int i = 0; i < v.Length; i++ )
            {
                copy[i] = new double[v[i].Length];
                v[i].CopyTo( copy[i], 0 );
            }

            return copy;
        }

        /// <summary>
        /// Create a copy of specified array.
        /// </summary>
        /// 
        /// <param name="v">Array to create a copy of.</param>
        /// <param name="count">Number of sub-arrays to copy.</param>
        /// 
        /// <returns>Returns a copy of specified array.</returns>
        /// 
        /// <remarks>The method creates so called deep copy of the specified array,
        /// so all sub-arrays are copied.</remarks>
        /// 
        public static double[][] DeepCopy( double[][] v, int count )
        {
            // Only the first count rows are copied. A count larger than v.Length throws
            // IndexOutOfRangeException, and a count of zero gives an empty array.
            double[][] copy = new double[count][];

            for ( int i = 0; i < count; i++ )
            {
                // Rows past count are left out entirely; they are not filled with empty arrays.
                copy[i] = new double[v[i].Length];
                v[i].CopyTo( copy[i], 0 );
            }

            return copy;
        }

        /// <summary>
        /// Creates a fixed length vector initialized by the specified value.
        /// </summary>
        /// 
        /// <param name="value">Default value.</param>
        /// <param name="length">Length of the initial vector.</param>
        /// 
        /// <returns>Returns vector of specified length and initializes all its values with
        /// the specified initialization value.</returns>
        /// 
        public static double[] CreateByValue( double value, int length )
        {          
            // creates initial contents
            double[] list = new double[length];
            
            for ( int i = 0; i < list.Length; i++ )
                list[i] = value;
            
            // return created list
            return list;
        }

        /// <summary>
        /// Creates an array of fixed length vectors and initializes all vector with
        /// the specified values.
        /// </summary>
        /// 
        /// <param name="size">Size of the target array.</param>
        /// <param name="values">Vector of values used for initialization.</param>
        /// 
        /// <returns>Jagged array of specified length and initializes all its values with
        /// the specified vector of initialization values.</returns>
        /// 
        /// <remarks>All row vectors of the resulting array are the same copy of
        /// specified <b>values</b> vector.</remarks>
        /// 
        public static double[][] CreateByValue( int size, double[] values )
        {
            // creates row vectors
            double[][] list = new double[size][];

            // creates and initializes vectors
            for ( int i = 0; i < list.Length; i++ )
            {
                // Every row gets a separate copy of values, so changing one row leaves the other
                // rows and values untouched. For example, size 3 and values {1, 2} give three
                // distinct {1, 2} arrays.
                list[i] = new double[values.Length];
                values.CopyTo( list[i], 0 );
            }

            // return created list
            return list;
        }

        /// <summary>
        /// Creates an array of fixed length vectors initialized by the specified value.
        /// </summary>
        /// 
        /// <param name="size">Size of the target array.</param>
        /// <param name="value">Vector elements default value.</param>
        /// <param name="length">Length of the vector elements.</param>
        /// 
        /// <returns>Returns jagged array of specified length and initializes all its values with
        /// the specified initialization value.</returns>
        /// 
        public static double[][] CreateByValue( int size, double value, int length )
        {
            // creates row vectors
            double[][] list = new double[size][];
            
            // creates and initializes vectors
            for ( int i = 0; i < list.Length; i++ )
            {
                // Each row is a new vector from the single-vector overload, so no two rows share
                // storage.
                list[i] = CreateByValue( value, length );
            }
            
            // return created list
            return list;
        }

        /// <summary>
        /// Merge two arrays into one.
        /// </summary>
        /// 
        /// <param name="v1">The first vector to be joined.</param>
        /// <param name="v2">The second vector to be joined.</param>
        /// 
        /// <returns>Returns a new array which contains elements of
        /// both specified arrays.</returns>
        /// 
        public static double[][] Merge( double[][] v1, double[][] v2 )
        {
            // create new list
            double[][] res = new double[v1.Length + v2.Length][];
            // copy elements
            v1.CopyTo( res, 0 );
            // Only row references are copied, so the result shares its rows with v1 and v2.
            // Merging 2 rows with 3 rows gives 5 rows, and v2's rows start at index 2.
            v2.CopyTo( res, v1.Length );
            
            // return created list
            return res;
        }

        /// <summary>
        /// Merge two arrays into one.
        /// </summary>
        /// 
        /// <param name="v1">The first vector to be joined.</param>
        /// <param name="v2">The second vector to be joined.</param>
        /// 
        /// <returns>Returns a new array which contains elements of
        /// both specified arrays.</returns>
        /// 
        public static double[] Merge( double[] v1, double[] v2 )
        {
            // create new list
            double[] res = new double[v1.Length + v2.Length];
            // copy elements
            v1.CopyTo( res, 0 );
            // The elements of v2 start right after those of v1, so {1, 2} merged with {3} gives
            // {1, 2, 3}.
            v2.CopyTo( res, v1.Length );
            
            // return created list
            return res;
        }

        /// <summary>
        /// Calculate Euclidean distance between two vectors.
        /// </summary>
        /// 
        /// <param name="v1">The first vector.</param>
        /// <param name="v2">The second vector.</param>
        /// 
        /// <returns>Returns Euclidean distance between two vectors.</returns>
        /// 
        public static double ComputeDistance( double[] v1, double[] v2 )
        {
            // The loop runs over v1.Length, so v2 must be at least that long or the call throws.
            // For example, {0, 0} and {3, 4} give sqrt(9 + 16) = 5.
            double sum = 0;
            double d;

            // find summary distance
            for ( int i = 0; i < v1.Length; i++ )
            {
                // Squaring each difference makes the sign irrelevant, so swapping v1 and v2 gives
                // the same distance.
                d = v1[i] - v2[i];
                d *= d;
                sum += d;
            }
            
            // return distance
            return Math.Sqrt( sum );
        }
    }
}
