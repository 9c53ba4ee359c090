/*
 * Turns objects into UTF-8 XML text with XmlSerializer, and writes, reads and deletes those files
 * under a parent folder fixed at construction. Save serializes and then writes. Load reads the
 * file and deserializes it as T, returning default(T) when the read yields empty text. File errors
 * in CreateXML, LoadXML and DeleteXML are caught and logged rather than thrown, so callers see
 * only the log and, for loads, the empty result.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System;

public class XMLObjectSerializer
{
    /// <summary>
    /// Prefixed, with a slash, to every file name passed in.
    /// </summary>
    private string _ParentFolder;

    public XMLObjectSerializer(string _parentFolder)
    {
        _ParentFolder = _parentFolder;
    }

    /// <summary>
    /// Serialize an object and write it into an XML file
    /// </summary>
    public void Save(string _fileName, object _userData)
    {
        string _xmlString = SerializeObject(_userData);

        CreateXML(_fileName, _xmlString);
    }

    public T Load<T>(string _fileName)
    {
        string _xmlString = LoadXML(_fileName);

        // LoadXML returns an empty string on any read failure, so a missing or empty file ends
        // here with default(T), for example null for a class type.
        if (_xmlString != string.Empty)
        {
            DB_Debug.AddLog("Parsing");

            return (T)DeserializeObject<T>(_xmlString);
        }
        else
        {
            DB_Debug.AddLogError("Empty XML");

            return default(T);
        }
    }

    private string UTF8ByteArrayToString(Byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        String constructedString = encoding.GetString(characters);
        return (constructedString);
    }

    private byte[] StringToUTF8ByteArray(String pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        Byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }

    /// <summary>
    /// Serialize an object into an XML string
    /// </summary>
    private string SerializeObject(object pObject)
    {
        string XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();
        // The serializer is built for the runtime type, so a derived object is written with its
        // own fields.
        XmlSerializer xs = new XmlSerializer(pObject.GetType());
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        // ToArray copies the bytes written to the memory stream, which are then decoded as UTF-8.
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
        return XmlizedString;
    }

    /// <summary>
    /// Reconstruct an object from an XML string
    /// </summary>
    private object DeserializeObject<T>(string pXmlizedString)
    {
        XmlSerializer xs = new XmlSerializer(typeof(T));
        // The text is re-encoded to UTF-8 bytes so that XmlSerializer can read it from a stream.
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        return xs.Deserialize(memoryStream);
    }

    /// <summary>
    /// Write XML
    /// </summary>
    public void CreateXML(string _fileName, string _data)
    {
        try
        {

            StreamWriter writer;

            FileInfo file = new FileInfo(_ParentFolder + "/" + _fileName);

            // An existing file is deleted and recreated, so the new text fully replaces the old
            // content.
            if (!file.Exists)
            {
                writer = file.CreateText();
            }
            else
            {
                file.Delete();
                writer = file.CreateText();
            }

            writer.Write(_data);

            writer.Close();

            DB_Debug.AddLog("File written.");

        }
        catch (Exception e)
        {
            DB_Debug.AddLogError("CreateXML Error: " + e.Message);
        }
    }

    /// <summary>
    /// Load XML
    /// </summary>
    public string LoadXML(string _fileName)
    {
        try
        {
            // A missing file or folder throws here; the catch logs it and returns an empty string,
            // which Load treats as no data.
            StreamReader r = File.OpenText(_ParentFolder + "/" + _fileName);

            string _info = r.ReadToEnd();

            r.Close();

            DB_Debug.AddLog("File Read");

            return _info;

        }
        catch (Exception e)
        {
            DB_Debug.AddLogError("LoadXML Error: " + e.Message);
            return string.Empty;
        }

    }

    /// <summary>
    /// Delete XML
    /// </summary>
    public void DeleteXML(string _fileName)
    {
        try
        {
            // File.Delete ignores a file that does not exist, so only failures such as a missing
            // directory or denied access reach the log.
            File.Delete(_ParentFolder + "/" + _fileName);
        }
        catch (Exception e)
        {
            DB_Debug.AddLogError("DeleteXML Error: " + e.Message);
        }
    }
}
