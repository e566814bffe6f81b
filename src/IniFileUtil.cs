/*
 * Reads a list from one key of an INI file. The raw value is split on both the ASCII and the
 * full-width semicolon, and the integer overload reuses the string overload and keeps only the
 * parts that parse.
 */
using KSJ.SDK.PlatformNET.Extension;
using System.Collections.Generic;
using System.Linq;

namespace milavan.BIMDesign.Core
{
    /// <summary>
    /// KSJIniFile的封装.
    /// </summary>
    public static class IniFileUtil
    {
        /// <summary>
        /// 通过小节名称和值名称读取一组字符串
        /// </summary>
        /// <param name="iniFile"></param>
        /// <param name="section">小节名称</param>
        /// <param name="key">值名称</param>
        /// <param name="stringValues"></param>
        /// <returns></returns>
        public static bool ReadValues(KSJIniFile iniFile, string section, string key, ref List<string> stringValues)
        {
            if (iniFile == null || string.IsNullOrEmpty(section))
            {
                return false;
            }
            
            // 读
            string readValue = iniFile.ReadValue(section, key);
            if (string.IsNullOrEmpty(readValue))
            {
                return false;
            }

            // Each character is a separator on its own, and empty parts are dropped: "a;；b;" gives
            // "a" and "b".
            string separator = ";；";
            // 解析
            string[] arrValues = readValue.Split(separator.ToArray(), System.StringSplitOptions.RemoveEmptyEntries);

            // Parts are appended, so entries already in the caller's list are kept.
            stringValues.AddRange(arrValues);
            return true;
        }

        /// <summary>
        /// 通过小节名称和值名称读取一组整型数字.
        /// </summary>
        /// <param name="iniFile"></param>
        /// <param name="section">小节名称.</param>
        /// <param name="key">值名称.</param>
        /// <param name="intValues">用于返回结果的整型列表.</param>
        /// <returns></returns>
        public static bool ReadValues(KSJIniFile iniFile, string section, string key, ref List<int> intValues)
        {
            List<string> stringValues = new List<string>();
            if (!ReadValues(iniFile, section, key, ref stringValues))
            {
                return false;
            }
            foreach (string oneStringValue in stringValues)
            {
                int intValue;
                // Parts that are not integers are skipped, so "1;x;3" gives 1 and 3 and still
                // returns true. int.TryParse accepts surrounding spaces.
                if (int.TryParse(oneStringValue, out intValue))
                {
                    intValues.Add(intValue);
                }
            }

            return true;
        }
    }

}
