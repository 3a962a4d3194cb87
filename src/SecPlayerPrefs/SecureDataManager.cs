/*
 * Keeps one value of type T in memory, read once when the object is constructed and returned by
 * Get. It writes values back as UTF-8 XML through SecurePlayerPrefs, using the filename as the
 * key. Save serializes whatever instance it is given and commits at once, but it does not replace
 * the in-memory copy, so callers normally save the object that Get returned.
 */
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace SecPlayerPrefs {
/// <summary>
/// T needs a public parameterless constructor, both for the fresh default in Load and for
/// XmlSerializer.
/// </summary>
public class SecureDataManager<T> where T : new() {

    T stats;
    string key;
    public SecureDataManager(string filename) {
        key = filename;
        stats = Load();
    }

    public T Get() {
        return stats;
    }

    T Load() {
        // With no stored entry a new T is returned, and it is not written until Save is called.
        if (!SecurePlayerPrefs.HasKey(key)) {
            return new T();
        }
        else {
            string xmlizedString = SecurePlayerPrefs.GetString(key, string.Empty);

            // Malformed or mismatched stored XML makes the XmlSerializer throw, so the constructor
            // fails with it.
            return DeserializeObject(xmlizedString);
        }
    }

    public void Save(T stats) {
        string output = SerializeObject(stats);
        SecurePlayerPrefs.SetString(key, output);
        SecurePlayerPrefs.Save();
    }

    private string SerializeObject(T pObject) {
        string XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(typeof(T));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
        return XmlizedString;
    }

    private T DeserializeObject(string pXmlizedString) {
        XmlSerializer xs = new XmlSerializer(typeof(T));
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        XmlReaderSettings settings = new XmlReaderSettings();
        // DTDs are refused and no resolver is set, so the stored text cannot pull in external
        // entities.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        return (T)xs.Deserialize(XmlReader.Create(memoryStream, settings));
    }

    private static string UTF8ByteArrayToString(byte[] characters) {

        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return (constructedString);
    }

    private static byte[] StringToUTF8ByteArray(string pXmlString) {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }
}

}
