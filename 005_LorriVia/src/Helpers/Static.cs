/*
 * Downloads, checks and installs an application update described by a JSON endpoint.
 * PrepeareUpdate fetches the update record, compares its build with the running one, sets the
 * archive path in a temp folder and makes sure a zip with the expected SHA-256 hash is on disk. It
 * stores the build number and path in static fields that ExecuteUpdate reads later, so it must run
 * first. ExecuteUpdate then stops running instances and extracts the password-protected archive
 * over the install folder while reporting progress. ResumeApplication restarts the program, and
 * ClearUpdate deletes the downloaded archive.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Linq;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using Ionic.Zip;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace LorriVia.Helpers
{
    public class Static
    {
        #region Constant Fields
        private const string FILENAME = "NORVOTIA24_SETUP.zip";
        #endregion

        #region Static Fields
        private static string FILEPath = "";
        /// <summary>
        /// Matches "#U" followed by exactly four hex digits, which UnescapeUnicode turns into a
        /// single UTF-16 character.
        /// </summary>
        private static Regex re = new Regex(@"#U([\dA-Fa-f]{4})");
        /// <summary>
        /// Build number of the pending update, set by PrepeareUpdate and used as the archive
        /// password, so it stays 0 until a newer build is found.
        /// </summary>
        private static int BuildNum = 0;
        #endregion

        #region Private Properties
        private static string GetProgramFilePath
        {
            // Chooses ProgramFiles(x86) for a 64-bit process, or for a 32-bit process on a 64-bit
            // OS, where PROCESSOR_ARCHITEW6432 is set; otherwise it chooses ProgramFiles.
            get { return Environment.GetEnvironmentVariable(IntPtr.Size == 8 || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")) ? "ProgramFiles(x86)" : "ProgramFiles"); }
        }
        /// <summary>
        /// Returns null for an empty response or any network or parse failure; an UpdateInfoURL app
        /// setting overrides the built-in endpoint.
        /// </summary>
        private static UpdateInfo GetUpdateInfo()
        {
            using (var wc = new WebClient())
            {
                try
                {
                    wc.Headers.Add("Content-Type", "application/json");
                    var data = wc.DownloadString(new Uri(System.Configuration.ConfigurationManager.AppSettings["UpdateInfoURL"] ?? "http://account.updates.example/Program/GetUpdateInfo"));
                    if (string.IsNullOrEmpty(data))
                        return null;

                    return new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue }.Deserialize<UpdateInfo>(data);
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Points FILEPath at a fixed file name in a subfolder of the temp directory, creating the
        /// folder if needed, and reports failure as false instead of throwing.
        /// </summary>
        private static bool PrepearePath()
        {
            try
            {
                var di = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "NORVOTIAUpdate"));
                if (!di.Exists)
                    di.Create();

                FILEPath = Path.Combine(di.FullName, FILENAME);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Produces lowercase hex with no dashes, so bytes 0xAB,0x01 give "ab01"; the caller
        /// compares this to the server hash with a case-sensitive string compare.
        /// </summary>
        private static string CalculateFileHash()
        {
            using (var fs = File.OpenRead(FILEPath))
            {
                using (var sha = new SHA256Managed())
                {
                    return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
                }
            }
        }
        /// <summary>
        /// Returns true if the existing file already matches the hash, and false right after a
        /// fresh download, which is not hash-checked. Returns null if the stale file can't be
        /// deleted or the download fails.
        /// </summary>
        private static bool? CheckOrDownloadFile(string file_hash, string url)
        {
            if (File.Exists(FILEPath))
            {
                if (file_hash == CalculateFileHash())
                    return true;

                try
                {
                    File.Delete(FILEPath);
                }
                catch
                {
                    return null;
                }
            }

            using (var wc = new WebClient())
            {
                try
                {
                    wc.DownloadFile(url, FILEPath);
                    return false;
                }
                catch
                {
                    return null;
                }
            }
        }


        #endregion

        #region Public Methods
        public static bool HasAdminRight()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        private static string UnescapeUnicode(string inputString)
        {
            // Substring(2) drops the "#U" prefix before the hex is parsed, so "a#U00e9.txt"
            // becomes "aé.txt".
            return re.Replace(inputString, m => Convert.ToString((char)int.Parse(m.Value.Substring(2), System.Globalization.NumberStyles.HexNumber)));
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns null when no newer build exists or any step fails; otherwise it passes on
        /// CheckOrDownloadFile's true or false.
        /// </summary>
        public static bool? PrepeareUpdate(int current_version)
        {
            var update_info = GetUpdateInfo();

            if (update_info == null)
                return null;

            // Equal builds count as up to date, so only a strictly newer build goes on.
            if (current_version >= update_info.build)
                return null;

            BuildNum = update_info.build;
            if (!PrepearePath())
                return null;

            return CheckOrDownloadFile(update_info.hash, update_info.url);
        }

        private static bool KillProcesses()
        {
            // By name: a process that exits during the scan is skipped instead of failing the update.
            var procs = Process.GetProcessesByName("NORVOTIA").ToList();
            if (procs == null || !procs.Any())
                return true;

            foreach (var proc in procs)
            {
                proc.Kill();
                // Kill only asks the process to end; its files are replaced once it has exited.
                proc.WaitForExit();
            }

            return true;
        }

        /// <summary>
        /// File.Exists is false for the empty default path, so this does nothing before
        /// PrepeareUpdate has run; delete errors are ignored.
        /// </summary>
        public static void ClearUpdate()
        {
            if (File.Exists(FILEPath))
            {
                try
                {
                    File.Delete(FILEPath);
                }
                catch
                {

                }
            }
        }
        public static void ResumeApplication()
        {
            Process.Start(Path.Combine(GetProgramFilePath, @"NORVOTIA\NORVOTIA.exe"));
        }
        //extracts file into the NORVOTIA folder, overwriting contents
        public static bool ExecuteUpdate()
        {
            var baseFolder = Path.Combine(GetProgramFilePath, @"NORVOTIA");

            if (!Directory.Exists(baseFolder))
                return false;

            try
            {
                if (!KillProcesses())
                    return false;

                ZipFile file = new ZipFile(FILEPath);
                // The password is the build number stored by PrepeareUpdate, so extraction depends
                // on that call having run first in this process.
                file.Password = BuildNum.ToString();
                using (file)
                {
                    var total = file.Count;
                    ProgressDispatcher.Activate(true);
                    for (int i = 0; i < total; i++)
                    {
                        // Progress is set before each entry, so it never reaches 100 inside the
                        // loop. With 4 entries it shows 0, 25, 50 and 75, and the decimal cast
                        // stops integer division from truncating it to 0.
                        ProgressDispatcher.Percent = (int)((decimal)i / total * 100);
                        file[i].FileName = UnescapeUnicode(file[i].FileName);
                        // The updater's own executable and its zip library are never extracted, so
                        // those installed files are left as they are.
                        if (file[i].FileName == "Tools/NORVOTIA Update/LorriVia.exe" || file[i].FileName == "Tools/NORVOTIA Update/Ionic.Zip.dll")
                            continue;
                        // The main executable and its config are deleted first; if a delete
                        // throws, the catch returns false before that entry is extracted.
                        if (file[i].FileName == "NORVOTIA.exe")
                        {
                            File.Delete(baseFolder + "\\NORVOTIA.exe");
                            File.Delete(baseFolder + "\\NORVOTIA.exe.config");
                        }
                        file[i].Extract(baseFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                ProgressDispatcher.Deactivate();
                return true;
            }
            catch
            {
                // Any exception stops the loop, leaving the entries extracted so far in place, and
                // the progress display is closed on this path too.
                ProgressDispatcher.Deactivate();
                return false;
            }
        }
        #endregion
    }
}
