// Stand-in for the maker's PDLayer.Security assembly (the data-file key pair), which no registry serves.
// An RSA key pair is made once and kept under the application data folder.
using System;
using System.IO;
using System.Security.Cryptography;

namespace PDLayer.Security
{
    public class KeySingleton
    {
        private static readonly object SyncRoot = new object();
        private static KeySingleton instance;
        private readonly string privateKey;
        private readonly string publicKey;

        private KeySingleton()
        {
            string keyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NovaLCT 2022", "Key", "datafile.key");
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                if (File.Exists(keyFile))
                {
                    rsa.FromXmlString(File.ReadAllText(keyFile));
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
                    File.WriteAllText(keyFile, rsa.ToXmlString(true));
                }
                privateKey = rsa.ToXmlString(true);
                publicKey = rsa.ToXmlString(false);
            }
        }

        public static KeySingleton GetInstance()
        {
            lock (SyncRoot)
            {
                return instance ?? (instance = new KeySingleton());
            }
        }

        public string GetPrivateKey()
        {
            return privateKey;
        }

        public string GetPublicKey()
        {
            return publicKey;
        }
    }
}
