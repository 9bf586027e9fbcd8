using System;
using System.Text;
using System.Drawing;
using System.Xml;

using System.Common;
using MouseGestures.Utilities;

namespace MouseGestures
{
	//----------------------------------
	public delegate void OnGestureCreatedDelegate(Gesture gesture);
	
	//----------------------------------
	public class GestureSet
	{
		#region Events
		
		// Notified when a gesture is created
		public event OnGestureCreatedDelegate GestureCreated;
		
		// Notified when an input / output activity has progressed
		public event OnIOActivityProgress IOProgress;
		
		#endregion Events
		
		#region Fields
		
		// The name of this gesture set
		string m_Name;
		
		// One of many possible gestures
		Gesture[] m_Gestures;
		
		#endregion Fields
		
		#region Properties
		
		/// <summary>
		/// Returns the count, not the array; it is 0 while no gestures are set.
		/// </summary>
		public int Gestures
		{
			get { return (m_Gestures == null ? 0 : m_Gestures.Length); }
		}
		
		public Gesture this[int index]
		{
			get { return m_Gestures[index]; }
		}
		
		#endregion Properties
		
		#region Constructors
		
		/// <summary>
		/// Loads a gesture set from a file
		/// </summary>
		/// <param name="full_path">The full path of the file</param>
		public GestureSet(string full_path)
		{
			Load(full_path);
		}
		
		/// <summary>
		/// Reads from the reader's current position up to the closing gesture_set element.
		/// </summary>
		public GestureSet(XmlReader reader) { Deserialize(reader); }
		
		/// <summary>
		/// Creates a gesture set from a base gesture
		/// </summary>
		/// <param name="gesture">The base gesture</param>
		/// <param name="count">How many gestures to create</param>
		public GestureSet(Gesture gesture, int count)
		{
			if(gesture == null)
				throw new ArgumentException("Gesture must not be null", "gesture");
			if(count < 0)
				throw new ArgumentException("Gestures to create must be 0 or a positive value", "count");
			
			m_Name = gesture.Name;

			if(count == 0)
				m_Gestures = new Gesture[0];
			else
				Create(gesture, count, true);
		}
		
		/// <summary>
		/// Creates a gesture set from the given gestures
		/// </summary>
		public GestureSet(string name, Gesture[] gestures)
		{
			if(gestures == null)
				throw new ArgumentException("Gestures must not be null", "gestures");
			
			m_Name = name;
			m_Gestures = gestures;
		}
		
		#endregion Constructors		
		
		#region Public methods 
		
		/// <summary>
		/// Appends gestures in "gestures" to the "m_Gestures" array
		/// </summary>
		/// <param name="gestures"></param>
		private void Merge(Gesture[] gestures)
		{
			// Check if must initialize the array
			if(m_Gestures == null) m_Gestures = new Gesture[0];
			
			// Create merge array
			int i; Gesture[] merged = new Gesture[m_Gestures.Length + gestures.Length];
			
			// Copy already created gestures
			for(i = 0; i < m_Gestures.Length; i++) merged[i] = m_Gestures[i];
			
			// Copy new gestures
			for(i = 0; i < gestures.Length; i++) merged[m_Gestures.Length + i] = gestures[i];
			
			// Replace
			m_Gestures = merged;
		}

		/// <summary>
		/// Sets or appends the given gestures
		/// </summary>
		/// <param name="gestures">The gestures</param>
		/// <param name="replace">Wether to replace the gesture set or not (from gestures already created)</param>		
		public void Create(Gesture[] gestures, bool replace)
		{
			if(gestures == null)
				throw new ArgumentException("Gestures must not be null", "gestures");
			if(gestures.Length < 1)
				throw new ArgumentException("Gestures must be at least 1", "gestures");

			// Keeps the caller's array itself, not a copy.
			if(replace) m_Gestures = gestures;
			else Merge(gestures);
		}
		
		/// <summary>
		/// Create gestures (data variation) from a base gesture
		/// </summary>
		/// <param name="base_gesture">The base gesture</param>
		/// <param name="to_create">How many gestures to create</param>
		/// <param name="replace">Wether to replace the gesture set or not (from gestures already created)</param>
		public void Create(Gesture base_gesture, int to_create, bool replace)
		{
			if(base_gesture == null)
				throw new ArgumentException("Base gesture must not be null", "base_gesture");
			// Requires 1 or more, whereas the (gesture, count) constructor screens out 0 before it
			// calls this method.
			if(to_create < 1)
				throw new ArgumentException("Gestures to create must be at least 1", "to_create");
			
			// Copy name from the base gesture
			m_Name = base_gesture.Name;
			
			// Create new gestures based on the given gesture
			int i, j;
			Gesture[] gestures = new Gesture[to_create];
			
			/* Create gestures with random data alterations:
			 *	
			 *	P(n) = P(i) + x, where
			 *		x = (2 * [0,1] - 1) * C,
			 *		C = min(max(P(dx)), max(P(dy))) / 3 */

			float max_dx = GetMaxDeltaX(base_gesture), max_dy = GetMaxDeltaY(base_gesture);
			
			// Compute the C value...
			float C = Math.Min(max_dx, max_dy);
			// This falls back to the larger delta when one axis has no movement, for example in a
			// purely horizontal stroke.
			if(C == 0) C = Math.Max(max_dx, max_dy); // ...but avoid 0's
			C /= 3;
			
			// Avoid strange 0's
			if(C == 0) C = 0.05F;
			
			// Seeded from the clock's millisecond, so sets created in the same millisecond repeat
			// the same noise.
			Random rand = new Random(DateTime.Now.Millisecond);
			
			for(i = 0; i < to_create; i++) // Create gestures
			{
				// New points ...
				PointF[] new_points = new PointF[base_gesture.Points];
				
				// Apply x
				for(j = 0; j < base_gesture.Points; j++)
				{
					// The noise is uniform in [-C, C) and is drawn separately for each axis.
					// Example: with max deltas 9 and 12, C = 3, so each coordinate moves by less
					// than 3.
					new_points[j].X = base_gesture[j].X + (2 * (float)rand.NextDouble() - 1) * C;
					new_points[j].Y = base_gesture[j].Y + (2 * (float)rand.NextDouble() - 1) * C;
				}
				
				// Create gesture
				gestures[i] = new Gesture(base_gesture.Name + "_" + i.ToString(), new_points);
				
				// Notify
				if(GestureCreated != null) GestureCreated(gestures[i]);
			}
			
			// If true, completely substitute gestures, otherwise merge them
			if(replace) m_Gestures = gestures;
			else Merge(gestures);
		}
		
		/// <summary>
		/// Gets the maximum delta in x direction from a gesture
		/// </summary>
		/// <param name="gesture">The gesture</param>
		/// <returns>The maximum delta in x direction</returns>
		private float GetMaxDeltaX(Gesture gesture)
		{
			// Every pair of neighbouring points is compared by its absolute delta.
			float max_x = 0;
			for(int i = 0; i < gesture.Points - 1; i++)
			{
				float delta_x = gesture[i].X - gesture[i+1].X;
				delta_x = delta_x > 0 ? delta_x : -delta_x;
				if(delta_x > max_x) max_x = delta_x;
			}
			
			// Return the maximum
			return max_x;
		}
		
		/// <summary>
		/// Gets the maximum delta in y direction from a gesture
		/// </summary>
		/// <param name="gesture">The gesture</param>
		/// <returns>The maximum delta in y direction</returns>
		private float GetMaxDeltaY(Gesture gesture)
		{
			float max_y = 0;
			for(int i = 0; i < gesture.Points - 1; i++)
			{
				float delta_y = gesture[i].Y - gesture[i+1].Y;
				delta_y = delta_y > 0 ? delta_y : -delta_y;
				if(delta_y > max_y) max_y = delta_y;
			}
			
			// Return the maximum
			return max_y;
		}

		#endregion Public methods
		
		#region Overridings
		
		/// <summary>
		/// Shows the data of the gestures
		/// </summary>
		public override string ToString()
		{
			string msg = "Gesture set:\n{\n";
			for(int i = 0; i < m_Gestures.Length; i++)
				msg += m_Gestures[i].ToString() + "\n";
			return msg + "}";
		}
		
		/// <summary>
		/// Gets wether another instance is the same as this one
		/// </summary>
		/// <param name="obj">The other instance</param>
		/// <returns>True if equal, false otherwise</returns>
		public override bool Equals(object obj)
		{
			// The comparison ignores order: each gesture must match a gesture in the other set
			// that no earlier one matched, so duplicates count and {A,A} does not equal {A,B}.
			if(obj == this) return true;
			GestureSet other_gesture_set = obj as GestureSet;
			if(other_gesture_set == null) return false;
			if(other_gesture_set.m_Gestures.Length != m_Gestures.Length) return false;
			bool[] matched = new bool[m_Gestures.Length];
			for(int i = 0; i < m_Gestures.Length; i++)
			{
				bool available = false;
				for(int j = 0; j < other_gesture_set.m_Gestures.Length && !available; j++)
				{
					if(!matched[j] && m_Gestures[i].Equals(other_gesture_set.m_Gestures[j])) available = matched[j] = true;
				}
				if(!available) return false;
			}
			return true;
		}
		
		/// <summary>
		/// Gets an integer value which can be used to identify this gesture set
		/// </summary>
		/// <returns>An integer which can be used to identify this gesture set</returns>
		public override int GetHashCode()
		{
			// A sum is independent of order, which matches the order-free Equals; overflow wraps
			// in an unchecked context.
			int hash = 0;
			for(int i = 0; i < m_Gestures.Length; i++)
				hash += m_Gestures[i].GetHashCode();
			return hash;
		}

		#endregion Overridings

		#region Loading and saving
		
		/// <summary>
		/// Writes the gesture set to the xml writer
		/// </summary>
		/// <param name="writer">The xml writer</param>
		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("gesture_set");
			writer.WriteAttributeString("name", m_Name);
			// The count is written so that Deserialize can size its array before it reads the
			// children.
			writer.WriteAttributeString("gestures", m_Gestures.Length.ToString());
			if(IOProgress != null) IOProgress("Gesture set main data saved...");
			for(int i = 0; i < m_Gestures.Length; i++)
			{
				if(IOProgress != null) IOProgress("Saving gesture data (" + i.ToString() + "/" + m_Gestures.Length.ToString() + ")...");
				m_Gestures[i].Serialize(writer);
			}
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Loads a gesture set from the xml reader
		/// </summary>
		/// <param name="reader">The xml reader</param>
		public void Deserialize(XmlReader reader)
		{
			try
			{
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						// Each child Gesture reads from this same reader until its own end
						// element, so the loop consumes exactly "gestures" children.
						if(reader.Name == "gesture_set")
						{
							m_Name = reader["name"];
							m_Gestures = new Gesture[int.Parse(reader["gestures"])];
							if(IOProgress != null) IOProgress("Gesture set main data loaded...");
							for(int i = 0; i < m_Gestures.Length; i++)
								m_Gestures[i] = new Gesture(reader);
						}
						break;
					case XmlNodeType.EndElement:
						if(reader.Name == "gesture_set") return;
						break;
				}
			}
			}
			catch(Exception e)
			{
				// On any parse error the set is reset to empty with the name "NULL", and the error
				// goes on to the caller, so Load reports it.
				Console.WriteLine("Exception caught while deserializing gesture set data." +
								"\n\tSource: " + e.Source +
								"\n\tMessage: " + e.Message);
				
				// Default values
				m_Gestures = new Gesture[0];
				m_Name = "NULL";
				throw;
			}
		}

		/// <summary>
		/// Saves the gesture set to an xml file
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
				Console.WriteLine("Exception caught while saving gesture set data." +
								"\n\tSource: " + e.Source +
								"\n\tMessage: " + e.Message);
				return false;
			}
		}
		
		/// <summary>
		/// Loads the gesture set from an xml file
		/// </summary>
		/// <param name="full_path">The file's full path</param>
		/// <returns>True if the file was loaded, false otherwise</returns>
		public bool Load(string full_path)
		{
			try
			{
				using(XmlTextReader reader = new XmlTextReader(full_path))
				{
					// With the resolver null, external entities and DTD references are not fetched.
					reader.XmlResolver = null;
					Deserialize(reader);
					reader.Close();
				}
				return true;
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception caught while loading gesture set data." +
								"\n\tSource: " + e.Source +
								"\n\tMessage: " + e.Message);
				
				// Default values
				m_Gestures = new Gesture[0];
				m_Name = "NULL";
				
				return false;
			}
		}

		#endregion
	}
}
