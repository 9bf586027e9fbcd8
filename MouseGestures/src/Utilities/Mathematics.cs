using System;
using System.Drawing;

namespace MouseGestures.Utilities
{
	public static class Mathematics
	{
		//--------------------------------------------------------
		/// <summary>
		/// Gets the index of the maximun value.
		/// </summary>
		public static int GetMaxIndex(double[] v)
		{
			// Precondition: v must hold at least one value; on ties the first maximum wins because
			// only a strictly greater value moves the index.
			int maxi = 0;
			for(int i = 1; i < v.Length; i++)
			{
				if(v[maxi] < v[i]) maxi = i;
			}
			return maxi;
		}
		
		//--------------------------------------------------------
		/// <summary>
		/// Puts all values in v in its negative form.
		/// </summary>
		public static void ComputeNokOutputs(double[][] v)
		{
			// Negates in place, so calling it twice restores the original values; both the outer
			// and the inner arrays must be non-null.
			for(int i = 0; i < v.Length; i++)
			{
				for(int j = 0; j < v[i].Length; j++)
				{
					v[i][j] = -v[i][j];
				}
			}
		}
		

		//--------------------------------------------------------
		/// <summary>
		/// Computes the standard deviation of the values.
		/// </summary>
		public static double ComputeStandardDeviation(double[] values, double mean)
		{
			double sum = 0;
			for(int i = 0; i < values.Length; i++)
			{
				sum += Math.Pow(values[i] - mean, 2.0f);
			}
			// This is the population deviation (divides by n, not n-1); an empty array gives 0/0,
			// which is NaN.
			return Math.Sqrt(sum / values.Length);
		}

		//--------------------------------------------------------
		/// <summary>
		/// Computes the mean of the values.
		/// </summary>
		public static double ComputeMean(double[] values)
		{
			double sum = 0;
			for(int i = 0; i < values.Length; i++)
			{
				sum += values[i];
			}
			// An empty array gives NaN (0.0/0), not an exception.
			return sum / values.Length;
		}
		
		//--------------------------------------------------------
		/// <summary>
		/// Normalizes the values attributing them a value from 0 to 1.
		/// </summary>
		public static double[] Normalize(double[] values)
		{
			double mean = ComputeMean(values);
			double deviation = ComputeStandardDeviation(values, mean);
			double[] result = new double[values.Length];
			for(int i = 0; i < values.Length; i++)
			{
				// Sigmoid of the z-score maps each value into (0,1) with the mean at 0.5. Example:
				// values {1,3} give mean 2, deviation 1, so 1/(1+e^1)≈0.269 and 1/(1+e^-1)≈0.731.
				// If all values are equal the deviation is 0 and the result is NaN.
				result[i] = 1.0f / (1.0f + Math.Exp(-(values[i] - mean) / deviation));
			}
			return result;
		}		
		
		//--------------------------------------------------------
		/// <summary>
		/// Removes the mean.
		/// </summary>
		public static double[] RemoveMean(double[] values)
		{
			double mean = ComputeMean(values);
			double[] result = new double[values.Length];
			for(int i = 0; i < values.Length; i++)
			{
				result[i] = values[i] - mean;
			}
			return result;			
		}
		
		//--------------------------------------------------------
		public static int[] GetGreatestThree(double[] values)
		{
			// Slots 1 and 2 also start at index 0, so the "idx[0] == idx[1]", "idx[1] == idx[2]"
			// and "idx[0] == idx[2]" tests let the first later values fill them even when they are
			// not larger; the last also replaces the first's index that the second branch leaves
			// in slot 2 when values[1] is not greater than values[0].
			int[] idx = new int[3];
			idx[0] = 0;
			
			int swap1, swap2;
			// With fewer than three values the unfilled slots stay at 0.
			for(int i = 1; i < values.Length; i++)
			{
				if(values[i] > values[idx[0]])
				{
					swap1 = idx[0];
					swap2 = idx[1];
					idx[0] = i;
					idx[1] = swap1;
					idx[2] = swap2;
				}
				else if(values[i] > values[idx[1]] || idx[0] == idx[1])
				{
					swap1 = idx[1];
					idx[1] = i;
					idx[2] = swap1;
				}
				else if (values[i] > values[idx[2]] || idx[1] == idx[2] || idx[0] == idx[2])
				{
					idx[2] = i;
				}
			}
			
			return idx;
		}
		
		//--------------------------------------------------------
		public static int[] GetLeastThree(double[] values)
		{
			int[] idx = new int[3];
			idx[0] = 0;
			
			// Mirror of GetGreatestThree with the comparisons reversed; the unfilled slots also
			// stay at 0. The third slot also takes a later value while it still repeats the
			// first, which the second branch leaves there when values[1] is not less than values[0].
			if(values.Length > 1)
			{
			int swap1, swap2;
			for(int i = 1; i < values.Length; i++)
			{
				if(values[i] < values[idx[0]])
				{
					swap1 = idx[0];
					swap2 = idx[1];
					idx[0] = i;
					idx[1] = swap1;
					idx[2] = swap2;
				}
				else if(values[i] < values[idx[1]] || idx[0] == idx[1])
				{
					swap1 = idx[1];
					idx[1] = i;
					idx[2] = swap1;
				}
				else if (values[i] < values[idx[2]] || idx[1] == idx[2] || idx[0] == idx[2])
				{
					idx[2] = i;
				}
			}
			}
			
			return idx;
		}
		
		//--------------------------------------------------------
		
		public static void GetBoundingBox(PointF[] points, out PointF min_point, out PointF max_point)
		{
			float minx, maxx, miny, maxy;
			// Precondition: points must contain at least one point.
			minx = maxx = points[0].X;
			miny = maxy = points[0].Y;
			
			for(int i = 1; i < points.Length; i++)
			{
				// The else is valid because any value beyond the current maximum cannot also be
				// below the minimum, since minx <= maxx always holds.
				if(points[i].X > maxx) maxx = points[i].X;
				else if(points[i].X < minx) minx = points[i].X;
				
				if(points[i].Y > maxy) maxy = points[i].Y;
				else if(points[i].Y < miny) miny = points[i].Y;
			}
			
			min_point = new PointF(minx, miny);
			max_point = new PointF(maxx, maxy);
		}
		
		/// <summary>
		/// After this call min_point becomes (0,0), so the bounds stay in step with the moved
		/// points.
		/// </summary>
		public static void TranslateToOrigin(PointF[] points, ref PointF min_point, ref PointF max_point)
		{
			PointF delta = new PointF(-min_point.X, -min_point.Y);
			for(int i = 0; i < points.Length; i++)
			{
				points[i].X += delta.X;
				points[i].Y += delta.Y;
			}
			
			max_point.X += delta.X;
			max_point.Y += delta.Y;
			min_point.X += delta.X;
			min_point.Y += delta.Y;
		}
		
		public static void ScaleToFit(PointF[] points, float max_size, ref PointF min_point, ref PointF max_point)
		{
			// Uses only the max corner, so it assumes TranslateToOrigin ran first. A single factor
			// for both axes keeps the aspect ratio. Example: max (40,20) with max_size 100 gives a
			// factor of 2.5.
			float max_coord = (max_point.X > max_point.Y ? max_point.X : max_point.Y);
			// A zero extent falls back to dividing by 1, which avoids division by zero.
			float factor = max_size / (max_coord == 0 ? 1 : max_coord);
			for(int i = 0; i < points.Length; i++)
			{
				points[i].X = points[i].X * factor;
				points[i].Y = points[i].Y * factor;
			}
			
			max_point.X = max_point.X * factor;
			max_point.Y = max_point.Y * factor;
			min_point.X = min_point.X * factor;
			min_point.Y = min_point.Y * factor;
		}
		
		public static void TranslateToCenter(PointF[] points, float width, float height, ref PointF min_point, ref PointF max_point)
		{
			// Assumes the min corner is at the origin, so max_point is the size of the box;
			// splitting the leftover space in half centers it.
			PointF translated = new PointF((width - max_point.X) / 2, (height - max_point.Y) / 2);
			for(int i = 0; i < points.Length; i++)
			{
				points[i].X = points[i].X + translated.X;
				points[i].Y = points[i].Y + translated.Y;
			}
			
			max_point.X += translated.X;
			max_point.Y += translated.Y;
			min_point.X += translated.X;
			min_point.Y += translated.Y;			
		}
		
	}
}
