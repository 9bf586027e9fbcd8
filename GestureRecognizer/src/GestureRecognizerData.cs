/*
 * Keeps one gesture together with its training set, test set and optional neural network. It
 * stores them as a main XML file that lists a path for each part, with the parts themselves in a
 * subfolder named after the gesture. Save writes the main file through Serialize and then saves
 * each part; Load reads the paths through Deserialize, resolves them against the main file's
 * folder and rebuilds the parts. Initialize runs after each build to supply empty sets and forward
 * GestureCreated from both sets. The path fields are shared by all of these: Serialize and
 * Deserialize fill them with relative paths, Save and Load turn them into full ones, and Remove
 * deletes whatever they name.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Text;
using System.Common;
using NeuralNetworks;
using MouseGestures;

namespace GestureRecognizer
{
	public class GestureRecognizerData
	{
		public const string GESTURE_DATA_FOLDER   = @"Gestures\";
        /// <summary>
        /// Each suffix is added to the gesture name to name its part file; a gesture named circle
        /// gets circle_G.xml, circle_TS.xml, circle_VS.xml and circle_NN.xml.
        /// </summary>
        public const string GESTURE_SUFFIX        = @"_G.xml";
        public const string TRAINING_SET_SUFFIX   = @"_TS.xml";
        public const string TEST_SET_SUFFIX       = @"_VS.xml";
        public const string NEURAL_NETWORK_SUFFIX = @"_NN.xml";

		private Gesture       m_Gesture;
		private GestureSet    m_TrainingSet;
		private GestureSet    m_TestSet;
		private NeuralNetwork m_NeuralNetwork;
        /// <summary>
        /// Main file path from the last Save(string) or Load, reused by Save() and deleted by
        /// Remove; empty for an instance built from a gesture until it is saved.
        /// </summary>
        private string        m_DataPath;

        /// <summary>
        /// Part paths are relative as read by Deserialize or written by Serialize, and are then
        /// replaced by Save and Load with paths under the main file's folder. An empty string marks
        /// a part that is absent.
        /// </summary>
        private string m_GestureFullPath;
        private string m_TrainingSetFullPath;
        private string m_TestSetFullPath;
        private string m_NeuralNetworkFullPath;

        /// <summary>
        /// Private delegates behind IOProgress and GestureCreated; they are null while nothing is
        /// subscribed, so each call is checked first.
        /// </summary>
        private OnIOActivityProgress          ProgressCallback;
        private OnGestureCreatedDelegate On_GestureCreated;

		public string Name { get { return m_Gesture.Name; } }
		public Gesture                  Gesture                           { get { return m_Gesture; } }
		public GestureSet               TrainingSet                       { get { return m_TrainingSet; } }
		public GestureSet               TestSet                           { get { return m_TestSet; } }
		public NeuralNetwork            NeuralNetwork { get { return m_NeuralNetwork; } set { m_NeuralNetwork = value; } }

        public string GestureFullPath                                     { get { return m_GestureFullPath; } }
        public string TrainingSetFullPath                                 { get { return m_TrainingSetFullPath; } }
        public string TestSetFullPath                                     { get { return m_TestSetFullPath; } }
        public string NeuralNetworkFullPath                               { get { return m_NeuralNetworkFullPath; } }

        public event OnIOActivityProgress                                 IOProgress           { add { ProgressCallback += value; } remove { ProgressCallback -= value; } }
        public event OnGestureCreatedDelegate                             GestureCreated       { add { On_GestureCreated += value; } remove { On_GestureCreated -= value; } }

        /// <summary>
        /// A failed load does not throw here; Load leaves a placeholder gesture and empty sets
        /// instead.
        /// </summary>
        public GestureRecognizerData(string full_path)
		{
            Load(full_path);
		}

        /// <summary>
        /// Reads the path elements and builds each part from its path as it was written, since a
        /// reader has no folder to resolve it against; Initialize gives each missing set an empty
        /// one around the gesture.
        /// </summary>
        public GestureRecognizerData(XmlReader reader)
        {
            Deserialize(reader);
            // A missing gesture element gives a placeholder named NULL with two default points,
            // both at the origin.
            m_Gesture = (m_GestureFullPath != "") ? new Gesture(m_GestureFullPath) : new Gesture("NULL", new PointF[2]);
            if (m_TrainingSetFullPath != "")
                m_TrainingSet = new GestureSet(m_TrainingSetFullPath);
            if (m_TestSetFullPath != "")
                m_TestSet = new GestureSet(m_TestSetFullPath);
            if (m_NeuralNetworkFullPath != "")
                m_NeuralNetwork = new NeuralNetwork(m_NeuralNetworkFullPath);
            Initialize();
        }

        /// <summary>
        /// Gives each missing set an empty replacement and forwards GestureCreated from both sets,
        /// after the reader constructor or each Load.
        /// </summary>
        private void Initialize()
        {
            if (m_TrainingSet == null)
            {
                // An empty set built around the gesture, so TrainingSet and TestSet are never null
                // after construction or Load.
                m_TrainingSet = new GestureSet(m_Gesture, 0);
            }
            if (m_TestSet == null)
            {
                m_TestSet = new GestureSet(m_Gesture, 0);
            }

            // Each Load builds new set objects, so this handler is attached once per set.
            m_TrainingSet.GestureCreated += OnGestureCreated;
            m_TestSet.GestureCreated += OnGestureCreated;
        }

		/// <summary>
		/// Keeps the gesture in memory with empty sets and no network; every path stays empty, so
		/// nothing exists on disk for this instance until Save.
		/// </summary>
		public GestureRecognizerData(Gesture gesture)
		{
			m_Gesture = gesture;
			m_TrainingSet = new GestureSet(gesture, 0);
			m_TestSet = new GestureSet(gesture, 0);
            m_TrainingSet.GestureCreated += OnGestureCreated;
            m_TestSet.GestureCreated += OnGestureCreated;
			m_NeuralNetwork = null;
            m_DataPath = "";

            m_GestureFullPath = "";
            m_TrainingSetFullPath = "";
            m_TestSetFullPath = "";
            m_NeuralNetworkFullPath = "";
		}

        /// <summary>
        /// Forwards a gesture created by either set to the GestureCreated subscribers.
        /// </summary>
        private void OnGestureCreated(Gesture gesture)
        {
            if (On_GestureCreated != null)
                On_GestureCreated(gesture);
        }

        /// <summary>
        /// Writes each part as a child element whose path attribute is data_path + name + suffix,
        /// and also stores that path in the part's field. The training and test sets are written
        /// only when they hold gestures, and the network only when one exists, so Deserialize reads
        /// the others as absent.
        /// </summary>
        public void Serialize(string data_path, XmlWriter writer)
        {
            writer.WriteStartElement("gesture_recognizer_data");
            writer.WriteAttributeString("name", m_Gesture.Name);
            if (ProgressCallback != null)
                ProgressCallback("Gesture recognizer main data saved...");

            writer.WriteStartElement("gesture");
            // With the data_path of circle\ that Save passes, this records circle\circle_G.xml,
            // relative to the main file's folder.
            m_GestureFullPath = data_path + m_Gesture.Name + GESTURE_SUFFIX;
            writer.WriteAttributeString("path", m_GestureFullPath);
            writer.WriteEndElement();
            if (ProgressCallback != null)
                ProgressCallback("Gesture recognizer gesture data saved...");

            if (m_TrainingSet.Gestures > 0)
            {
                writer.WriteStartElement("training_set");
                m_TrainingSetFullPath = data_path + m_Gesture.Name + TRAINING_SET_SUFFIX;
                writer.WriteAttributeString("path", m_TrainingSetFullPath);
                writer.WriteEndElement();
                if (ProgressCallback != null)
                    ProgressCallback("Gesture recognizer training set data saved...");
            }

            if (m_TestSet.Gestures > 0)
            {
                writer.WriteStartElement("test_set");
                m_TestSetFullPath = data_path + m_Gesture.Name + TEST_SET_SUFFIX;
                writer.WriteAttributeString("path", m_TestSetFullPath);
                writer.WriteEndElement();
                if (ProgressCallback != null)
                    ProgressCallback("Gesture recognizer test set data saved...");
            }

            if (m_NeuralNetwork != null)
            {
                writer.WriteStartElement("neural_network");
                m_NeuralNetworkFullPath = data_path + m_Gesture.Name + NEURAL_NETWORK_SUFFIX;
                writer.WriteAttributeString("path", m_NeuralNetworkFullPath);
                writer.WriteEndElement();
                if (ProgressCallback != null)
                    ProgressCallback("Gesture recognizer neural network data saved...");
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads until the closing gesture_recognizer_data tag, so a shared reader can continue
        /// after it; the name attribute is not kept.
        /// </summary>
        public void Deserialize(XmlReader reader)
        {
            try
            {
                // Clearing first makes an element missing from this file read as absent instead of
                // keeping an earlier path.
                m_GestureFullPath = "";
                m_TrainingSetFullPath = "";
                m_TestSetFullPath = "";
                m_NeuralNetworkFullPath = "";

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "gesture_recognizer_data")
                            {
                                if (ProgressCallback != null)
                                    ProgressCallback("Gesture recognizer main data loaded...");
                            }
                            else if (reader.Name == "gesture")
                            {
                                // The indexer gives the path attribute of the element the reader
                                // is on.
                                m_GestureFullPath = reader["path"];
                                if (ProgressCallback != null)
                                    ProgressCallback("Gesture recognizer gesture path loaded...");
                            }
                            else if (reader.Name == "training_set")
                            {
                                m_TrainingSetFullPath = reader["path"];
                                if (ProgressCallback != null)
                                    ProgressCallback("Gesture recognizer training set path loaded...");
                            }
                            else if (reader.Name == "test_set")
                            {
                                m_TestSetFullPath = reader["path"];
                                if (ProgressCallback != null)
                                    ProgressCallback("Gesture recognizer test set path loaded...");
                            }
                            else if (reader.Name == "neural_network")
                            {
                                m_NeuralNetworkFullPath = reader["path"];
                                if (ProgressCallback != null)
                                    ProgressCallback("Gesture recognizer neural network path loaded...");
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Stops at this end tag without reading further, so anything after the
                            // element stays in the reader.
                            if (reader.Name == "gesture_recognizer_data")
                            {
                                return;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while deserializing gesture recognizer data." +
                    "\n\tSource: " + e.Source + "\n\tMessage: " + e.Message);
                // On a read error the parts become a placeholder gesture and empty sets before the
                // exception is rethrown, so no part is null when it reaches the caller.
                m_Gesture = new Gesture("NULL", new PointF[2]);
                m_TrainingSet = new GestureSet(m_Gesture, 0);
                m_TestSet = new GestureSet(m_Gesture, 0);
                m_NeuralNetwork = null;
                throw;
            }
        }

		public bool Save()
		{
            return Save(m_DataPath);
		}

		/// <summary>
		/// Writes the main file first and then each part into a subfolder named after the gesture
		/// beside it. The result is true only when every part saved.
		/// </summary>
		public bool Save(string full_path)
		{
            try
            {
                // Stored before writing, so Save() and Remove use this path even if a later step
                // fails.
                m_DataPath = full_path;

                // For a main file D:\G\a.xml and a gesture named circle on Windows, obj_path is
                // circle\ and dir_path is D:\G\circle\.
                string obj_path = m_Gesture.Name + Path.DirectorySeparatorChar;
                string dir_path = Path.GetDirectoryName(full_path) + Path.DirectorySeparatorChar + obj_path;

                using (XmlTextWriter writer = new XmlTextWriter(full_path, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();

                    // The main file records the relative obj_path, and Load resolves it against
                    // the main file's own folder, so the main file and subfolder can be moved
                    // together.
                    Serialize(obj_path, writer);

                    writer.WriteEndDocument();
                    writer.Close();
                }

                // The subfolder is created only after the main file is written; CreateDirectory
                // also creates any missing parent folders.
                if (!Directory.Exists(dir_path))
                {
                    Directory.CreateDirectory(dir_path);
                }
                // obj_path now becomes the absolute stem, e.g. D:\G\circle\circle, and each part
                // adds its suffix.
                obj_path = dir_path + m_Gesture.Name;

                m_GestureFullPath = obj_path + GESTURE_SUFFIX;
                bool success = m_Gesture.Save(m_GestureFullPath);

                if (m_TrainingSet.Gestures > 0)
                {
                    m_TrainingSetFullPath = obj_path + TRAINING_SET_SUFFIX;
                    // The &= operator evaluates its right side every time, so the remaining parts
                    // are still saved after one fails.
                    success &= m_TrainingSet.Save(m_TrainingSetFullPath);
                }

                if (m_TestSet.Gestures > 0)
                {
                    m_TestSetFullPath = obj_path + TEST_SET_SUFFIX;
                    success &= m_TestSet.Save(m_TestSetFullPath);
                }

                if (m_NeuralNetwork != null)
                {
                    m_NeuralNetworkFullPath = obj_path + NEURAL_NETWORK_SUFFIX;
                    success &= m_NeuralNetwork.Save(m_NeuralNetworkFullPath);
                }

                return success;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while saving gesture recognizer data." +
                    "\n\tSource: " + e.Source + "\n\tMessage: " + e.Message);
                // An exception ends the save at that step; files already written stay on disk.
                return false;
            }
		}

		/// <summary>
		/// Reads the relative paths, then builds each part from the main file's folder and keeps
		/// the resolved paths for Remove; an absent element gives a placeholder gesture, an empty
		/// set or no network.
		/// </summary>
		public bool Load(string full_path)
		{
            try
            {
                m_DataPath = full_path;
                string dir_path = Path.GetDirectoryName(full_path);

                using (XmlTextReader reader = new XmlTextReader(full_path))
                {
                    // A null resolver stops the reader from fetching external resources named in
                    // the file, such as a DTD.
                    reader.XmlResolver = null;
                    Deserialize(reader);
                    reader.Close();
                }

                // The assignment inside the argument stores the resolved path back in the field
                // for Remove: D:\G plus circle\circle_G.xml gives D:\G\circle\circle_G.xml.
                if (m_GestureFullPath != "")
                    m_Gesture = new Gesture(m_GestureFullPath = dir_path + Path.DirectorySeparatorChar + m_GestureFullPath);
                else
                    m_Gesture = new Gesture("NULL", new PointF[2]);
                if (m_TrainingSetFullPath != "")
                    m_TrainingSet = new GestureSet(m_TrainingSetFullPath = dir_path + Path.DirectorySeparatorChar + m_TrainingSetFullPath);
                else
                    m_TrainingSet = new GestureSet(m_Gesture, 0);
                if (m_TestSetFullPath != "")
                    m_TestSet = new GestureSet(m_TestSetFullPath = dir_path + Path.DirectorySeparatorChar + m_TestSetFullPath);
                else
                    m_TestSet = new GestureSet(m_Gesture, 0);
                if (m_NeuralNetworkFullPath != "")
                    m_NeuralNetwork = new NeuralNetwork(m_NeuralNetworkFullPath = dir_path + Path.DirectorySeparatorChar + m_NeuralNetworkFullPath);
                else
                    m_NeuralNetwork = null;
                // Both sets are non-null here, so Initialize only attaches the event forwarding.
                Initialize();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while loading gesture recognizer data." +
                    "\n\tSource: " + e.Source + "\n\tMessage: " + e.Message);
                // Any failure, in Deserialize or while building a part, ends in the same
                // placeholder state, now with events forwarded, and a false result.
                m_Gesture = new Gesture("NULL", new PointF[2]);
                m_TrainingSet = new GestureSet(m_Gesture, 0);
                m_TestSet = new GestureSet(m_Gesture, 0);
                m_NeuralNetwork = null;
                Initialize();
                return false;
            }
		}

        /// <summary>
        /// Deletes the main file and every part whose path is known, then the gesture's folder if
        /// nothing is left in it.
        /// </summary>
        public bool Remove()
        {
            try
            {
                // File.Delete does nothing for a file that does not exist, so parts that were
                // never written do not make the call fail.
                if (m_DataPath != "")
                {
                    File.Delete(m_DataPath);
                }
                if (m_GestureFullPath != "")
                {
                    File.Delete(m_GestureFullPath);
                }
                if (m_TrainingSetFullPath != "")
                {
                    File.Delete(m_TrainingSetFullPath);
                }
                if (m_TestSetFullPath != "")
                {
                    File.Delete(m_TestSetFullPath);
                }
                if (m_NeuralNetworkFullPath != "")
                {
                    File.Delete(m_NeuralNetworkFullPath);
                }

                // The folder comes from the gesture file, the folder Save puts every part in. It
                // is deleted only when no file remains anywhere beneath it.
                string dir = Path.GetDirectoryName(m_GestureFullPath);
                if (Directory.Exists(dir))
                {
                    if (Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories).Length == 0)
                    {
                        Directory.Delete(dir);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while removing gesture recognizer data." +
                    "\n\tSource: " + e.Source + "\n\tMessage: " + e.Message);
                return false;
            }
        }
	}
}
