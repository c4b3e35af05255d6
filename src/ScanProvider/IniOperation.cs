/*
 * Loads a receive-card ini, which is read as JSON, and normalizes its data version. GetIniInfo
 * strips any V prefix, then chooses a conversion: older or unversioned inis keep decimal parts,
 * while newer ones get each of four parts rewritten in hex. If the result fails CheckVersion, the
 * last dotted quad in the file path is used instead.
 */
using Nova.SampleFrameWork.Utilities;
using System;

namespace PDLayer.LibManage.ScanProvider
{
    /// <summary>
    /// ini based file operation
    /// </summary>
    public class IniOperation
    {
        /// <summary>
        /// get ini information
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ScanCardIni GetIniInfo(string path)
        {
            ScanCardIni iniInfo = FileConvert.ToObject<ScanCardIni>(JsonFileOperation.GetJsonFile(path));
            if (iniInfo != null && iniInfo.data != null)
            {

                try
                {
                    // Any exception in this block, such as a null basicInfo, is swallowed, and
                    // iniInfo is returned as far as it was updated.
                    if (iniInfo.basicInfo.type == "CA50")
                    {
                        iniInfo.basicInfo.type = "CA50E";
                    }
                    iniInfo.data.dataVersion = GetVersion(iniInfo);
                    if (!CheckVersion(iniInfo.data.dataVersion))
                    {
                        string pattern = @"\d+\.\d+\.\d+\.\d+";
                        var matchs = System.Text.RegularExpressions.Regex.Matches(path, pattern);
                        if (matchs != null && matchs.Count > 0)
                        {
                            iniInfo.data.dataVersion = matchs[matchs.Count - 1].Value;
                        }
                    }
                }
                catch
                {

                }
            }

            return iniInfo;
        }

        private static bool CheckVersion(string version)
        {
            try
            {
                string retVersion = string.Empty;
                if (!string.IsNullOrEmpty(version) && StringUtils.Split(version, ".").Length == 4)
                {
                    var verStringArr = StringUtils.Split(version, ".");
                    for (int i = 0; i < verStringArr.Length; i++)
                    {
                        retVersion += string.Format("{0:D1}", int.Parse(verStringArr[i])) + ".";
                    }
                    retVersion = retVersion.Substring(0, retVersion.Length - 1); //去掉最后一个小数点
                }
                return !string.IsNullOrEmpty(retVersion);
            }
            catch
            {
                return false;
            }
        }

        private static string GetVersion(ScanCardIni iniInfo)
        {
            string version = string.Empty;
            string pureVersion = iniInfo.data.dataVersion.Replace("V", "").Replace("v", "");
            if (StringUtils.IsNullOrWhiteSpace(iniInfo.version) || iniInfo.version == "V1.0.0")
            {
                version = ConverVersion(pureVersion);
            }
            else
            {
                version = ConvertVersion(pureVersion);
            }

            return version;
        }

        private static string ConverVersion(string version)
        {
            string[] versionArr = version.Split(new char[] { '.' });
            if (versionArr?.Length > 3)
            {
                string[] furArr = versionArr[3].Split(new char[] { '_' });
                versionArr[3] = Convert.ToInt32(furArr[0]).ToString();
                return versionArr[0] + "." + versionArr[1] + "." + versionArr[2] + "." + versionArr[3];
            }
            return version;
        }

        private static string ConvertVersion(string verStr)
        {
            try
            {
                string retVersion = string.Empty;
                if (!string.IsNullOrEmpty(verStr) && verStr.Split(new char[] { '.' }).Length == 4)
                {
                    var verStringArr = verStr.Split(new char[] { '.' });
                    for (int i = 0; i < verStringArr.Length; i++)
                    {
                        retVersion += int.Parse(verStringArr[i]).ToString("x") + ".";
                    }
                    retVersion = retVersion.Substring(0, retVersion.Length - 1); //去掉最后一个小数点
                }

                return string.IsNullOrEmpty(retVersion) ? verStr : retVersion;
            }
            catch
            {
                return verStr;
            }
        }

    }
}
