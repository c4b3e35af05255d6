/*
 * Reads and writes any XmlSerializer-compatible type as an XML file, creating the parent folder
 * first in both directions. Failures are reported as false rather than thrown, and both failing
 * paths may delete the file.
 */
namespace PDLayer.LibManage
{
    using Common.Log;
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlOperation
    {
        /// <summary>
        /// On any failure config keeps the value it was passed with, so callers set a default
        /// before calling.
        /// </summary>
        public static bool LoadConfigFile<T>(string openFilePath, ref T config)
        {
            if (!Directory.Exists(Path.GetDirectoryName(openFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(openFilePath));
            }
            return GetConfig<T>(openFilePath, ref config);
        }

        private static bool GetConfig<T>(string openFilePath, ref T config)
        {
            StreamReader fileStream = null;
            XmlReader xmlReader = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                fileStream = new StreamReader(openFilePath);
                xmlReader = XmlReader.Create(fileStream);
                // A root element the serializer does not recognise returns false and leaves the
                // file in place.
                if (!xmlSerializer.CanDeserialize(xmlReader))
                {
                    fileStream?.Close();
                    fileStream?.Dispose();
                    xmlReader?.Close();
                    return false;
                }
                config = (T)xmlSerializer.Deserialize(xmlReader);
                fileStream?.Close();
                fileStream?.Dispose();
                xmlReader?.Close();
                return true;
            }
            catch (Exception)
            {
                fileStream?.Close();
                fileStream?.Dispose();
                xmlReader?.Close();
                File.Delete(openFilePath);
                return false;
            }
        }

        public static bool SaveConfigFile<T>(string saveFilePath, T config)
        {
            if (!Directory.Exists(Path.GetDirectoryName(saveFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
            }
            return SetConfig<T>(saveFilePath, config);
        }

        /// <summary>
        /// Overwrites an existing file from the start. If serialization throws, the error is logged
        /// and the file is deleted, so no partly written file remains and callers see it as
        /// missing.
        /// </summary>
        private static bool SetConfig<T>(string saveFilePath, T config)
        {
            StreamWriter fileStream = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                //判断文件是否存在
                if (!File.Exists(saveFilePath))
                {
                    //创建文件流 路径和 文件名
                    FileStream fileStreamCreate = File.Create(saveFilePath);
                    fileStream = new StreamWriter(fileStreamCreate);
                }
                else
                {
                    fileStream = new StreamWriter(saveFilePath);
                }
                xmlSerializer.Serialize(fileStream, config);
                fileStream.Close();
                fileStream.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = $"{saveFilePath}初始化异常 {ex.Message}" });
                fileStream?.Close();
                fileStream?.Dispose();
                if (File.Exists(saveFilePath))
                {
                    File.Delete(saveFilePath);
                }
                return false;
            }
        }
    }
}
