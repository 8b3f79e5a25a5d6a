using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Provides read and write for Ini files
/// </summary>
namespace Ini
{
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
             string val, string filePath);

        /// <summary>
        /// Write ini file
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        /// <param name="file"></param>
        public void IniWriteValue(string Section, string Key, string Value, string file)
        {
            // The file and section are created if they do not yet exist.
            WritePrivateProfileString(Section, Key, Value, file);
        }

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
               string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Read from ini file
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="def"></param>
        /// <param name="maxchr"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key, string def, int maxchr, string file)
        {
            // maxchr is the buffer size in characters. Longer values are cut to maxchr-1
            // characters. def is returned when the key is missing.
            StringBuilder temp = new StringBuilder(maxchr);
            GetPrivateProfileString(Section, Key, def, temp, maxchr, file);
            return temp.ToString();

        }
    }




}
