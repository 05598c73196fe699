using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace LootGrinder.Utility
{
    public static class UtilityPhone
    {
        /// <summary>
        /// Helper for deleting all persistent data.
        /// </summary>
        /// <param name="location">The path to delete from.</param>
        /// <param name="storage">The storage object.</param>
        public static void DeletePersistent(string location, IsolatedStorageFile storage)
        {
            string[] fileNames = storage.GetFileNames(location + "\\*");
            foreach (string fileName in fileNames)
            {
                storage.DeleteFile(Path.Combine(location, fileName));
            }
        }

        /// <summary>
        /// Helper for deserialization from XML using XmlSerializer.
        /// </summary>
        /// <typeparam name="T">Generic type.</typeparam>
        /// <param name="location">The file to load the class from.</param>
        /// <returns>The loaded Object of type T.</returns>
        public static T DeserializeFromXML<T>(string location)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            TextReader textReader = new StreamReader(TitleContainer.OpenStream(
                DeviceManager.Instance.Content.RootDirectory + "/" + location));

            T t = (T)serializer.Deserialize(textReader);
            textReader.Close();

            return t;
        }
    }
}
