/*
 * Loads an alert skin (a name plus a background image URL) from an XML file with XmlSerializer;
 * any read or parse failure returns null instead of throwing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace FacebookDiscovery
{
    [Serializable]
    public class AlertSkin
    {
        public string Name;
        public string BackgroundImageUrl;

        public static AlertSkin FromFile(string file)
        {
            StreamReader sr = null;
            AlertSkin result = null;

            try
            {
                sr = new StreamReader(file);
                XmlSerializer serializer = new XmlSerializer(typeof(AlertSkin));
                // The 'as' cast gives null if the root is not an AlertSkin, and the finally block
                // closes the reader whether or not deserialization threw.
                result = serializer.Deserialize(sr) as AlertSkin;
            }
            catch { }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

            return result;
        }
    }
}
