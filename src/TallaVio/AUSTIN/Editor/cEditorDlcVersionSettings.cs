/*
 * Stores two one-line settings, the DLC version and the branch name, as text files in a directory
 * the caller passes in, and returns defaults when a file is absent.
 */
using System;
using System.IO;
using System.Text;
using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.Editor
{
    [UnityEngine.ExecuteInEditMode]
    public class cEditorDlcVersionSettings
    {
        private static string DlcVersionName = "dlcversion.txt";
        private static string BranchName = "branch.txt"; //branch or trunk

        public cEditorDlcVersionSettings()
        {

        }

        /// <summary>
        /// Returns only the first line of the file. An empty file gives null rather than the
        /// default, and any read error is logged and falls back to the default.
        /// </summary>
        private static string get(string filename, string defaultValue, string dataPath)
        {
            try
            {
                if (File.Exists(dataPath + "/" + filename))
                {
                    using (var sr = new StreamReader(dataPath + "/" + filename, Encoding.UTF8))
                    {
                        return sr.ReadLine();
                    }
                }
            }
            catch (Exception e)
            {
                cDebug.LogException(e);
            }
            return defaultValue;
        }

        private static void set(string filename, string value, string dataPath)
        {
            // Overwrites the file with the value and a line break; write errors are not caught
            // here.
            using (var sw = new StreamWriter(dataPath + "/" + filename, false, Encoding.UTF8))
            {
                sw.WriteLine(value);
            }
        }

        public static string getDlcVersion(string dataPath)
        {
            return get(DlcVersionName, "0", dataPath);
        }

        public static void setDlcVersion(string value, string dataPath)
        {
            set(DlcVersionName, value, dataPath);
        }

        public static string getBranchName(string dataPath)
        {
            // Falls back to trunk when branch.txt does not exist; getDlcVersion falls back to 0
            // the same way.
            return get(BranchName, "trunk", dataPath);
        }

        public static void setBranchName(string value, string dataPath)
        {
            set(BranchName, value, dataPath);
        }
    }
}
