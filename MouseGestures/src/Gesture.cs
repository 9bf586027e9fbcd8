using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

using System.Common;
using MouseGestures.Utilities;

namespace MouseGestures
{
	public class Gesture
	{
		#region Events
		
		// Notified when an input / output activity has progressed
		public event OnIOActivityProgress IOProgress;
		
		#endregion Events
		
		#region Fields
		
		// The gesture's name
		string m_Name;
		
		// The acceptance threshold of this gesture
		double m_Threshold;
		
		// The array of points of this gesture
		PointF[] m_Points;
		
		#endregion Fields
		
		#region Properties
		
		public string Name { get { return m_Name; } }
		public double Threshold { get { return m_Threshold; } set { m_Threshold = value; } }
		
		// Point count
		public int Points { get { return m_Points.Length; } }
		/// <summary>
		/// The setter writes straight into the stored array, which may be shared with the array
		/// passed to the constructor.
		/// </summary>
		public PointF this[int index] { get { return m_Points[index]; } set { m_Points[index] = value; } }

		#endregion Properties
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance from a file
		/// </summary>
		/// <param name="full_path">The full path of the file</param>
		public Gesture(string full_path) { Load(full_path); }
		
		/// <summary>
		/// Initializes a new instance from a reader
		/// </summary>
		/// <param name="reader">The reader</param>
		public Gesture(XmlReader reader) { Deserialize(reader); }

		/// <summary>
		/// Initializes a new instance with the given name and points
		/// </summary>
		/// <param name="name">The new instance's name</param>
		/// <param name="points">The new instance's points</param>
		public Gesture(string name, PointF[] points)
		{
			if(points == null)
				throw new ArgumentException("Points must not be null", "points");
			// At least 2 points are required because features, deltas and segments all need one
			// segment.
			if(points.Length < 2)
				throw new ArgumentException("Points must be at least 2", "points");
			
			m_Name = name;
			m_Points = points;
		}

		#endregion Constructors
		
		#region Methods
		
		/// <summary>
		/// Extracts features from the gesture points
		/// </summary>
		/// <param name="count">The feature count</param>
		/// <returns>The feature array</returns>
		public double[] ExtractFeatures(int count)
		{			
			// Avoid 0s
			int npoints = (count / 2) + 1;

			// Fill or reduce points according to the desired size
			List<PointF> points = new List<PointF>(m_Points);
			// If the size is already equal, ReducePoints runs with a delta of 0 and does nothing.
			if(npoints > m_Points.Length)
				ExpandPoints(points, npoints);
			else 
				ReducePoints(points, npoints);
			
			// Create the feature array
			double[] features = new double[count];
			
			// Iterate each segment of the reduced array, setting the cosine and sine features
			for(int i = 0; i < points.Count - 1; i++)
			{
				int ti = i + 1;
				int fi = 2 * i;
				// Only the direction of each segment is kept, so the features do not depend on
				// scale or position. A zero-length segment gives an angle of 0, which is (1,0).
				double angle = Math.Atan2(points[ti].Y - points[i].Y, points[ti].X - points[i].X);
				features[fi] = Math.Cos(angle);
				features[fi + 1] = Math.Sin(angle);
			}
			
			// Return the features
			return features;
		} 
		
		#endregion Methods
		
		#region Overridings
		
		/// <summary>
		/// Shows the gesture main information
		/// </summary>
		public override string ToString()
		{
			string msg = "Gesture '" + m_Name + "'\n{\n";
			for(int i = 0; i < m_Points.Length; i++)
				msg += m_Points[i].ToString() + "\n";
			return msg + "}";
		}

		/// <summary>
		/// Gets wether another instance is the same as this one
		/// </summary>
		/// <param name="obj">The other instance</param>
		/// <returns>True if equal, false otherwise</returns>
		public override bool Equals(object obj)
		{
			if(obj == this) return true;
			Gesture g = obj as Gesture;
			if(g == null) return false;
			// Points are compared exactly, in order; the name and the threshold are ignored.
			if(g.m_Points.Length != m_Points.Length) return false;
			for(int i = 0; i < m_Points.Length; i++)
				if(m_Points[i] != g.m_Points[i]) return false;
			return true;
		}
		
		/// <summary>
		/// Gets an integer value which can be used to identify this gesture
		/// </summary>
		/// <returns>An integer which can be used to identify this gesture</returns>
		public override int GetHashCode()
		{
			int hash = 0;
			for(int i = 0; i < m_Points.Length; i++)
				hash += m_Points[i].GetHashCode();
			return hash;
		}
		
		#endregion Overridings

		#region Loading and saving
		
		/// <summary>
		/// Writes the gesture to the xml writer
		/// </summary>
		/// <param name="writer">The xml writer</param>
		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("gesture");
			writer.WriteAttributeString("name", m_Name);
			// Numbers are written in the invariant culture, which Deserialize also reads, so a file
			// loads under any culture.
			writer.WriteAttributeString("threshold", m_Threshold.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("points", m_Points.Length.ToString());
			if(IOProgress != null) IOProgress("Gesture main data saved...");
			for(int i = 0; i < m_Points.Length; i++)
			{
				if(IOProgress != null) IOProgress("Saving gesture point data (" + i.ToString() + "/" + m_Points.Length.ToString() + ")...");
				writer.WriteStartElement("point");
				writer.WriteAttributeString("x", m_Points[i].X.ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString("y", m_Points[i].Y.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Loads a gesture from the xml reader
		/// </summary>
		/// <param name="reader">The xml reader</param>
		public void Deserialize(XmlReader reader)
		{
			try
			{
			int i = 0;
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if(reader.Name == "gesture")
						{
							m_Name = reader["name"];
							m_Threshold = double.Parse(reader["threshold"], CultureInfo.InvariantCulture);
							// The array is sized from the "points" attribute; more point elements
							// than this raise an exception, which is caught below.
							m_Points = new PointF[int.Parse(reader["points"])];
							if(IOProgress != null) IOProgress("Gesture main data loaded...");
						}
						else if(reader.Name == "point")
						{
							if(IOProgress != null) IOProgress("Gesture point loaded (" + (i+1).ToString() + "/" + m_Points.Length.ToString() + ")...");
							m_Points[i] = new PointF(float.Parse(reader["x"], CultureInfo.InvariantCulture), float.Parse(reader["y"], CultureInfo.InvariantCulture));
							i++;
						}
						break;
					case XmlNodeType.EndElement:
						if(reader.Name == "gesture") return;
						break;
				}
			}
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception caught while deserializing gesture data." +
								"\n\tSource: " + e.Source +
								"\n\tMessage: " + e.Message);
				
				// Default values, and the error goes on to the caller, so Load reports it
				m_Points = new PointF[2];
				m_Name = "NULL";
				throw;
			}
		}

		/// <summary>
		/// Saves the gesture with its threshold and data to an xml file
		/// </summary>
		/// <param name="full_path">The file's full path</param>
		/// <returns>True if the file was saved, false otherwise</returns>
		public bool Save(string full_path)
		{
			try
			{
				// The writer is closed even when a write fails.
				using(XmlTextWriter writer = new XmlTextWriter(full_path, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					Serialize(writer);
					writer.WriteEndDocument();
					writer.Close();
				}
				return true;
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception caught while saving gesture data." +
								"\n\tSource: " + e.Source +
								"\n\tMessage: " + e.Message);
				return false;
			}
		}
		
		/// <summary>
		/// Load the gesture with its threshold and data from an xml file
		/// </summary>
		/// <param name="full_path">The file's full path</param>
		/// <returns>True if the file was loaded, false otherwise</returns>
		public bool Load(string full_path)
		{
			try
			{
				using(XmlTextReader reader = new XmlTextReader(full_path))
				{
					reader.XmlResolver = null;
					Deserialize(reader);
					reader.Close();
				}
				return true;
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception caught while loading gesture data." +
								"\n\tSource: " + e.Source +
								"\n\tMessage: " + e.Message);
				
				// Default values
				m_Points = new PointF[2];
				m_Name = "NULL";
				
				return false;
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Converts the points to an array
		/// </summary>
		public PointF[] ToArray()
		{
			PointF[] array = new PointF[m_Points.Length];

			m_Points.CopyTo(array, 0);

			return array;
		}

		#endregion

		#region Utilities
		
		/// <summary>
		/// Reduces a collection of points until a certain amount is reached
		/// </summary>
		/// <param name="points">The collection of points</param>
		/// <param name="count">The desired count</param>
		/// <returns>The amount of points removed</returns>
		public static int ReducePoints(List<PointF> points, int count)
		{
			int delta_points = points.Count - count, idx;
			for(int i = 0; i < delta_points; i++)
			{
				// Removes points around the lowest-length segment

				idx = GetFirstIndexMinSegment(points);
				AddMidPoint(points, idx);
				RemovePoint(points, idx + 2);
				RemovePoint(points, idx);
			}

			// Return the amount of points removed
			return delta_points;
		}
		
		/// <summary>
		/// Expands a collection of points until a certain amount is reached
		/// </summary>
		/// <param name="points">The collection of points</param>
		/// <param name="count">The desired count</param>
		/// <returns>The amount of points added</returns>
		public static int ExpandPoints(List<PointF> points, int count)
		{
			int delta_points = count - points.Count, idx;
			for(int i = 0; i < delta_points; i++)
			{
				// Adds points in the middle of the highest-length segment

				idx = GetFirstIndexMaxSegment(points);
				AddMidPoint(points, idx);
			}

			// Return the amount of points added
			return delta_points;
		}
				
		/// <summary>
		/// Gets the index of the first lowest-length segment
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <returns>The index of the lowest-length segment</returns>
		public static int GetFirstIndexMinSegment(List<PointF> points)
		{
			// Get each segment length
			double[] lengths = GetSegmentsLengths(points);
			
			// Search for lowest-length segment
			int index = 0;
			for(int i = 1; i < lengths.Length; i++)
				if(lengths[index] > lengths[i]) index = i;

			// Return the index of the lowest-length segment
			return index;
		}
		
		/// <summary>
		/// Gets the index of the first highest-length segment
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <returns>The index of the highest-length segment</returns>
		public static int GetFirstIndexMaxSegment(List<PointF> points)
		{
			// Get each segment length
			double[] lengths = GetSegmentsLengths(points);
			
			// Search for highest-length segment
			int index = 0;
			for(int i = 1; i < lengths.Length; i++)
				if(lengths[index] < lengths[i]) index = i;

			// Return the index of the highest-length segment
			return index;
		}
		
		/// <summary>
		/// Removes the given point from the given index, does not remove the front and
		/// back of the collection
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <param name="index">The index to remove</param>
		public static void RemovePoint(List<PointF> points, int index)
		{
			// The endpoints are never removed: requests for index 0 or the last index remove their
			// inner neighbour instead, which keeps the stroke's start and end. This needs at least
			// 3 points.
			if(index == 0) points.RemoveAt(1);
			else if(index == points.Count - 1) points.RemoveAt(points.Count - 2);
			else points.RemoveAt(index);
		}

		/// <summary>
		/// Adds a mid point in the middle of the points
		/// in the given index and the index + 1
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <param name="index">The index to compute the point with</param>
		public static void AddMidPoint(List<PointF> points, int index)
		{
			PointF mid_point = GetMidPoint(points[index], points[index + 1]);
			points.Insert(index + 1, mid_point);
		}
		
		/// <summary>
		/// Gets the lengths of each segment
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <returns>An array with the lengths</returns>
		public static double[] GetSegmentsLengths(List<PointF> points)
		{
			double[] lengths = new double[points.Count - 1];
			for(int i = 0; i < points.Count - 1; i++)
				lengths[i] = GetSegmentLength(points[i], points[i+1]);
			return lengths;
		}
		
		/// <summary>
		/// Gets the segment legth between two given points
		/// </summary>
		/// <param name="p1">The first point</param>
		/// <param name="p2">The second point</param>
		/// <returns>The length of the segment between p1 and p2</returns>
		public static double GetSegmentLength(PointF p1, PointF p2)
		{
			double x = (p1.X - p2.X);
			double y = (p1.Y - p2.Y);
			x *= x;
			y *= y;
			return Math.Sqrt(x + y);
		}
		
		/// <summary>
		/// Gets a point in the middle of two other points
		/// </summary>
		/// <param name="p1">The first point</param>
		/// <param name="p2">The second point</param>
		/// <returns>The point in the middle of p1 and p2</returns>
		public static PointF GetMidPoint(PointF p1, PointF p2)
		{
			float new_x = (p1.X + p2.X) / 2F;
			float new_y = (p1.Y + p2.Y) / 2F;
			return new PointF(new_x, new_y);
		}
		
		/// <summary>
		/// Gets the maximum delta in x direction from a point collection
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <returns>The maximum delta in x direction or 0</returns>
		public static double GetMaxDeltaX(List<PointF> points)
		{
			// Starting at 0 and using absolute deltas means 0 is returned for fewer than 2 points.
			double max_x = 0;
			for(int i = 0; i < points.Count - 1; i++)
			{
				double delta_x = points[i].X - points[i+1].X;
				delta_x = delta_x > 0 ? delta_x : -delta_x;
				if(delta_x > max_x) max_x = delta_x;
			}
			
			// Return the maximum or 0
			return max_x;
		}
		
		/// <summary>
		/// Gets the maximum delta in y direction from a point collection
		/// </summary>
		/// <param name="points">The point collection to check</param>
		/// <returns>The maximum delta in y direction or 0</returns>
		public static double GetMaxDeltaY(List<PointF> points)
		{
			double max_y = 0;
			for(int i = 0; i < points.Count - 1; i++)
			{
				double delta_y = points[i].Y - points[i+1].Y;
				delta_y = delta_y > 0 ? delta_y : -delta_y;
				if(delta_y > max_y) max_y = delta_y;
			}
			
			// Return the maximum or 0
			return max_y;
		}
		
		#endregion Utilities
	}
}
