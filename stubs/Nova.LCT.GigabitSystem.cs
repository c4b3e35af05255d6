// Stand-in for the maker's Nova.LCT.GigabitSystem assemblies (file encryption, hardware-update package
// description and folders), which no registry serves. Encryption is real: RSA-wrapped AES from System.Security.Cryptography.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Nova.LCT.GigabitSystem.Common
{
    internal static class Anchor { }
}

namespace Nova.LCT.GigabitSystem.CommonAPI
{
    public static class DataFileKeyCode
    {
        /// <summary>Encrypts a file with a fresh AES key that is wrapped with the RSA public key (XML form).</summary>
        public static bool EncryptFiletoFile(string sourceFile, string targetFile, string publicKey)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                using (var aes = Aes.Create())
                {
                    rsa.FromXmlString(publicKey);
                    byte[] wrappedKey = rsa.Encrypt(aes.Key, true);
                    byte[] plain = File.ReadAllBytes(sourceFile);
                    byte[] cipher;
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    }
                    using (var writer = new BinaryWriter(File.Create(targetFile)))
                    {
                        writer.Write(wrappedKey.Length);
                        writer.Write(wrappedKey);
                        writer.Write(aes.IV.Length);
                        writer.Write(aes.IV);
                        writer.Write(cipher);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Decrypts a file written by <see cref="EncryptFiletoFile"/> with the RSA private key (XML form).</summary>
        public static bool DecryptFiletoFile(string sourceFile, string targetFile, string privateKey)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                using (var aes = Aes.Create())
                using (var reader = new BinaryReader(File.OpenRead(sourceFile)))
                {
                    rsa.FromXmlString(privateKey);
                    aes.Key = rsa.Decrypt(reader.ReadBytes(reader.ReadInt32()), true);
                    aes.IV = reader.ReadBytes(reader.ReadInt32());
                    byte[] cipher = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        File.WriteAllBytes(targetFile, decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Nova.LCT.GigabitSystem.HardwareUpdate
{
    public static class ApplicationConstants
    {
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NovaLCT 2022");

        /// <summary>Where a program's zip is unpacked to read its Config.xml.</summary>
        public static readonly string TEMP_CONFIG_FILE = Path.Combine(Root, "TempConfigFile");

        /// <summary>Where the .ini of a program imported as a .zip waits, in a folder named after the zip.</summary>
        public static readonly string PROGRAM_IMPORT_FOLDER = Path.Combine(Root, "ProgramImport");
    }

    /// <summary>A program package's Config.xml.</summary>
    public class DataPackage
    {
        public List<FileConfigInfo> FileConfigInfoList { get; set; } = new List<FileConfigInfo>();
    }

    public class FileConfigInfo
    {
        public string FileLabel { get; set; }
        public string Version { get; set; }
        public string Remark { get; set; }
    }
}
