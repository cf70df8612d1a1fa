/*
 * Saves and loads one object as XML in a single file, named by joining the directory and title
 * with a backslash; the directory is created on construction if missing.
 */
using System.IO;
using System.Xml.Serialization;

namespace Utilities
{
    public class StateDataFile
    {
        protected StreamWriter m_outputFile;
        protected StreamReader m_inputFile;
        protected string m_path;
        protected string m_title;

        public StateDataFile(string path, string title)
        {
            m_path = path;
            m_title = path + @"\" + title;

            if (!Directory.Exists(m_path))
            {
                Directory.CreateDirectory(m_path);
            }
        }

        public void write<T>(T data)
        {
            // The serializer follows the runtime type, and StreamWriter replaces any existing file
            // content.
            XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());

            using (TextWriter textWriter = new StreamWriter(m_title))
            {
                xmlSerializer.Serialize(textWriter, data);
            }
        }

        public void read<T>(ref T data)
        {
            // data must already hold an instance, since its runtime type selects the serializer;
            // the result replaces it through the ref.
            XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());

            using (TextReader textReader = new StreamReader(m_title))
            {
                data = (T)xmlSerializer.Deserialize(textReader);
            }
        }
    }
}
