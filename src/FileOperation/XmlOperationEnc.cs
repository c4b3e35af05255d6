/*
 * Saves and loads XML-serialized objects of any type T as encrypted files, always passing through
 * a plain-text temporary file. A save serializes config to the save temp file and then encrypts it
 * with the public key from KeySingleton into the target path. A load decrypts the source with the
 * private key into the load temp file and then deserializes it. Both temp paths are static, so
 * every save shares one temp file and every load shares the other.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Nova.LCT.GigabitSystem.CommonAPI;
using PDLayer.Security;


namespace PDLayer.LibManage.FileOperation
{
    public class XmlOperationEnc
    {
        /// <summary>
        /// The save and load temp files have separate names, so a save and a load running together
        /// do not overwrite each other's plain XML.
        /// </summary>
        private static string tempSFile = LibCommon.EncryTempFolder + "~tempSXML";
        private static string tempLFile = LibCommon.EncryTempFolder + "~tempLXML";

        public XmlOperationEnc()
        {
        }

        public static bool LoadConfigFile<T>(string openFilePath, ref T config)
        {
            if (!Directory.Exists(Path.GetDirectoryName(tempLFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tempLFile));
            }
            if (!Directory.Exists(Path.GetDirectoryName(openFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(openFilePath));
            }

            KeySingleton singleton = KeySingleton.GetInstance();
            // On a decryption failure the method returns false before deserializing, so the
            // caller's config keeps its old value.
            if (!DataFileKeyCode.DecryptFiletoFile(openFilePath, tempLFile, singleton.GetPrivateKey()))            
            {
                return false;
            }
            // Deserializes the decrypted temp copy, not openFilePath, which holds only ciphertext.
            return GetConfig<T>(tempLFile, ref config);

        }

        /// <summary>
        /// Assigns config only after a full successful deserialize. A root element that T's
        /// serializer rejects, or any exception, returns false and leaves config unchanged.
        /// </summary>
        private static bool GetConfig<T>(string openFilePath, ref T config)
        {
            XmlSerializer formatter;
            StreamReader sr = null;
            XmlReader xmlReader = null;
            try
            {
                formatter = new XmlSerializer(typeof(T));
                sr = new StreamReader(openFilePath);
                xmlReader = XmlReader.Create(sr);
                // CanDeserialize only checks that the root element matches what the serializer for
                // T expects. A file that passes can still fail later in Deserialize, which the
                // catch turns into false.
                if (!formatter.CanDeserialize(xmlReader))
                {
                    sr.Close();
                    xmlReader.Close();
                    return false;
                }
                config = (T)formatter.Deserialize(xmlReader);
                sr.Close();
                sr?.Dispose();
                xmlReader.Close();
                return true;
            }
            catch (Exception)
            {
                sr?.Close();
                sr?.Dispose();
                xmlReader?.Close();
                return false;
            }            
        }

        public static bool SaveConfigFile<T>(string saveFilePath, T config)
        {
            if (!Directory.Exists(Path.GetDirectoryName(tempSFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tempSFile));
            }
            if (!Directory.Exists(Path.GetDirectoryName(saveFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
            }            

            // Encryption runs only after serialization succeeds, so a failed serialize leaves
            // saveFilePath as it was.
            bool setRst = SetConfig<T>(tempSFile, ref config);
            if (setRst)
            {
                KeySingleton singleton = KeySingleton.GetInstance();
                return DataFileKeyCode.EncryptFiletoFile(tempSFile, saveFilePath, singleton.GetPublicKey());
            }
            else
            {
                return false;
            }
        }

        private static bool SetConfig<T>(string saveFilePath, ref T config)
        {
            XmlSerializer formatter;
            StreamWriter sw = null;

            try
            {
                formatter = new XmlSerializer(typeof(T));

                // Both branches start with an empty file. StreamWriter on a path overwrites
                // existing content, and File.Create makes a new one.
                if (!File.Exists(saveFilePath))
                {
                    FileStream file = File.Create(saveFilePath);
                    sw = new StreamWriter(file);
                }
                else
                {
                    sw = new StreamWriter(saveFilePath);
                }

                formatter.Serialize(sw, config);

                sw.Close();
                sw?.Dispose();

                return true;
            }
            catch (Exception)
            {
                sw?.Close();
                sw?.Dispose();

                // Removes the partly written temp file, so no truncated XML stays behind after a
                // failed serialize.
                if (File.Exists(saveFilePath))
                {
                    File.Delete(saveFilePath);
                }
                return false;                
            }                      
        }
    }
}
