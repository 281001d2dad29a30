/*
 * Removes a vendor's COM-registered .NET and Win32 components from the machine in one pass,
 * started by the Run button. The constructor finds the two GAC folders and the regasm and regsvr32
 * executables under the Windows folder, and leaves each field null when it is missing.
 * btnRun_Click then works through thirteen progress steps. It lists matching GAC assemblies,
 * unregisters them with regasm and deletes their folders. It then scans ProgIDs, prefixed class
 * keys, MIME content types and the vendor key under HKCR and HKLM\Software\Classes, unregistering
 * CodeBase assemblies but only collecting the keys. At the end it deletes every collected key and
 * saves the log box text next to the executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DSuitePreCleaner
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Null when the folder is missing; AssemblyGacSearch then skips that root.
        /// </summary>
        DirectoryInfo gacPath2, gacPath4;
        /// <summary>
        /// Null when the executable is missing; unregisterAssembly and unregisterAssemblyWin32 then
        /// start a process with no file name, which throws, and the callers log the exception.
        /// </summary>
        string regAsmPath2, regAsmPath4, regSvr32Path;
        List<string> progIds;

        public frmMain()
        {
            InitializeComponent();

            // The Windows folder, or SystemRoot where the host leaves it empty (Mono); the old GAC is
            // under assembly and the .NET 4 GAC is under Microsoft.NET\assembly.
            var windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            if (string.IsNullOrEmpty(windowsPath))
                windowsPath = Environment.GetEnvironmentVariable("SystemRoot");
            var gacUrl2 = windowsPath + "\\assembly";
            if (Directory.Exists(gacUrl2))
                gacPath2 = new DirectoryInfo(gacUrl2);

            // regasm is taken from the Framework folders for runtime v2.0.50727 and v4.0.30319;
            // unregisterAssembly picks between them by runtime prefix.
            var regAsmUrl2 = Path.Combine(windowsPath, "Microsoft.NET\\Framework\\v2.0.50727", "regasm.exe");
            if (File.Exists(regAsmUrl2))
                regAsmPath2 = regAsmUrl2;

            var gacUrl4 = windowsPath + "\\Microsoft.NET\\assembly";
            if (Directory.Exists(gacUrl4))
                gacPath4 = new DirectoryInfo(gacUrl4);

            var regAsmUrl4 = Path.Combine(windowsPath, "Microsoft.NET\\Framework\\v4.0.30319", "regasm.exe");
            if (File.Exists(regAsmUrl4))
                regAsmPath4 = regAsmUrl4;

            var regSvr32Url = Path.Combine(windowsPath, "System32", "regsvr32.exe");
            if (File.Exists(regSvr32Url))
                regSvr32Path = regSvr32Url;

            // ProgIDs looked up in step 3 under both class roots; each one can lead to a CurVer
            // key, a CLSID key and an assembly to unregister.
            progIds = new List<string>() { "DSig.XadesSig", "DSig.XadesBpSig", "DSig.PdfPlugin", "DSig.PdfBpPlugin", "DSig.XmlPlugin", "DSig.XmlBpPlugin", "DSig.XmlDataContainer", "DSig.TxtPlugin", "DSig.TxtBpPlugin", "DSig.PngPlugin", "DSig.PngBpPlugin", "DSig.XadesSigAtl", "DSig.PdfPluginAtl", "DSig.XmlPluginAtl", "DSig.TxtPluginAtl", "DSig.PngPluginAtl", "DSig.XmlDataContainerFb", "DSig.Extender", "DSig.MessageContainer", "DTC.AsicFactory", "DSig.ExtenderAtl", "DSig.ExtenderFb", "DSig.MessageContainerFb", "DTC.AsicFactoryFb", "DViewer.DViewerAX", "DViewer.DViewerAXAtl", "DViewer.DViewerFb", "DTC.DViewerFb" };
        }

        /// <summary>
        /// All steps run inside this click handler on the UI thread. Each step catches and logs
        /// failures per item, so one failed assembly or key does not stop the rest. The thirteen
        /// PerformStep calls match the progress bar Maximum of 13 set in the designer.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            var startTime = DateTime.Now;
            log("Spustenie " + startTime.ToString());
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);

            #region 0) Find relevant assemblies in GAC
            log("Vyhladanie kniznic v GAC...");
            var search = new AssemblyGacSearch();
            var assemblies = search.GetAssemblyList(gacPath2, gacPath4);
            if (assemblies != null)
            {
                // The match is case-sensitive, unlike the class-key filter in step 4.
                assemblies = assemblies.Where(x => x.AssemblyName.StartsWith("Lorbenia.Zep")).ToList();
            }
            log("Najdene kniznice: ");
            for (int i = 0; i < assemblies.Count; i++)
            {
                var asm = assemblies[i];
                log(string.Format("\t[{4}]: {0}, PublicKey={1}, Version={2}, CLR={3}", asm.AssemblyName, asm.PublicKey, asm.Version, asm.CLRVersion, i));
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            #region 1) Unregister assemblies
            log("Odregistrovanie kniznic nachadzajucich sa v GAC...");
            for (int i = 0; i < assemblies.Count; i++)
            {
                string output;
                try
                {
                    // This step must run before step 2, because regasm needs the DLL that sits
                    // inside the folder step 2 deletes. CLRVersion is "v4.0" for .NET 4 GAC
                    // folders and "" otherwise, so the .NET 2 regasm handles the rest.
                    unregisterAssembly(assemblies[i].AssemblyFilePath, assemblies[i].CLRVersion, out output);
                    log(string.Format("\t[{0}]: {1}", i, output));
                }
                catch (Exception ex)
                {
                    log(string.Format("\t[{0}]: {1}", i, ex.Message));
                }
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            #region 2) Removing assemblies from GAC
            log("Odstranenie kniznic z GAC...");
            for (int i = 0; i < assemblies.Count; i++)
            {
                try
                {
                    // Recursively deletes the whole assembly-name folder, including all of its
                    // versions.
                    removeAssemblyFromGac(assemblies[i]);
                    log(string.Format("\t[{0}]: zmazane.", i));
                }
                catch (Exception ex)
                {
                    log(string.Format("\t[{0}]: {1}", i, ex.Message));
                }
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            // Keys stay open in this list until step 7. Nothing is deleted while scanning, so
            // ProgIDs that share a CLSID can all still resolve it. A key reached through both HKCR
            // and HKLM\Software\Classes is listed twice.
            var regKeysForDelete = new List<RegistryKey>();

            #region 3) Find and remove ProgIDs in RegKeys
            log("Vyhladanie ProgID v HKCR a nasledne odregistrovanie podla Codebase...");
            for (int i = 0; i < progIds.Count; i++)
            {
                try
                {
                    string asmPath, runtime;
                    // An empty list means the ProgID is absent under this root, and nothing is
                    // logged for it.
                    var regKeys = searchRelevantRegKeys(Registry.ClassesRoot, progIds[i], out asmPath, out runtime);
                    if (regKeys != null && regKeys.Count > 0)
                    {
                        regKeysForDelete.AddRange(regKeys);   // adding relevant classes keys

                        if (!string.IsNullOrWhiteSpace(asmPath))   // if assembly needs to be unregistered
                        {
                            string output;
                            // runtime is set only for mscoree-hosted classes, so null means a
                            // native in-process server that regsvr32 must handle.
                            if (runtime == null)   // classes registered as win32 assembly
                            {
                                unregisterAssemblyWin32(asmPath, out output);
                                log(string.Format("\t[{0}]: AsmType=Win32 Path={1}: {2}", progIds[i], asmPath, output));
                            }
                            else     // classes registered as .NET assembly
                            {
                                // RuntimeVersion such as "v4.0.30319" is cut to "v4.0" to select
                                // the .NET 4 regasm; "v2.0.50727" gives "v2.0" and selects the
                                // older one.
                                unregisterAssembly(asmPath, runtime.Substring(0, 4), out output);
                                log(string.Format("\t[{0}]: AsmType=NET Path={1}: {2}", progIds[i], asmPath, output));
                            }
                        }
                        else
                        {
                            log(string.Format("\t[{0}]: nema CodeBase.", progIds[i]));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log(string.Format("\t[{0}]: {1}", progIds[i], ex.Message));
                }
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);

            log("Vyhladanie ProgID v HKLM a nasledne odregistrovanie podla Codebase...");
            // This repeats the HKCR scan directly under the machine classes key, so machine-wide
            // registrations are found there as well.
            using (var hklmClassesKey = Registry.LocalMachine.OpenSubKey("Software\\Classes"))
            {
                if (hklmClassesKey != null)
                {
                    for (int i = 0; i < progIds.Count; i++)
                    {
                        try
                        {
                            string asmPath, runtime;
                            var regKeys = searchRelevantRegKeys(hklmClassesKey, progIds[i], out asmPath, out runtime);
                            if (regKeys != null && regKeys.Count > 0)
                            {
                                regKeysForDelete.AddRange(regKeys);   // adding relevant classes keys

                                if (!string.IsNullOrWhiteSpace(asmPath))   // if assembly needs to be unregistered
                                {
                                    string output;
                                    if (runtime == null)   // classes registered as win32 assembly
                                    {
                                        unregisterAssemblyWin32(asmPath, out output);
                                        log(string.Format("\t[{0}]: AsmType=Win32 Path={1}: {2}", progIds[i], asmPath, output));
                                    }
                                    else     // classes registered as .NET assembly
                                    {
                                        unregisterAssembly(asmPath, runtime.Substring(0, 4), out output);
                                        log(string.Format("\t[{0}]: AsmType=NET Path={1}: {2}", progIds[i], asmPath, output));
                                    }
                                }
                                else
                                {
                                    log(string.Format("\t[{0}]: nema CodeBase.", progIds[i]));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log(string.Format("\t[{0}]: {1}", progIds[i], ex.Message));
                        }
                    }
                }
                else
                {
                    log("\thklmClassesKey == null");
                }
            }

            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            #region 4) Find and remove classes in RegKeys
            log("Vyhladanie classes v HKCR a nasledne odregistrovanie podla Codebase...");
            // Every top-level class key whose name starts with the prefix, ignoring case, is
            // searched as if it were a ProgID.
            var classes = Registry.ClassesRoot.GetSubKeyNames().ToList()
                .Where(x => x.StartsWith("Lorbenia.Zep.", StringComparison.OrdinalIgnoreCase)).ToList();
            for (int i = 0; i < classes.Count; i++)
            {
                try
                {
                    string asmPath, runtime;
                    // searchRelevantRegKeys always returns a list, so the result can be added
                    // without a null check.
                    regKeysForDelete.AddRange(searchRelevantRegKeys(Registry.ClassesRoot, classes[i], out asmPath, out runtime));
                    if (!string.IsNullOrWhiteSpace(asmPath))
                    {
                        string output;
                        // not process Win32 in Interfaces and ActiveX
                        unregisterAssembly(asmPath, runtime.Substring(0, 4), out output);
                        log(string.Format("\t[{0}]: Path={1}: {2}", classes[i], asmPath, output));
                    }
                    else
                    {
                        log(string.Format("\t[{0}]: nema CodeBase.", classes[i]));
                    }
                }
                catch (Exception ex)
                {
                    log(string.Format("\t[{0}]: {1}", classes[i], ex.Message));
                }
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);

            log("Vyhladanie classes v HKLM a nasledne odregistrovanie podla Codebase...");
            using (var hklmClassesKey = Registry.LocalMachine.OpenSubKey("Software\\Classes"))
            {
                if (hklmClassesKey != null)
                {
                    classes = hklmClassesKey.GetSubKeyNames().ToList()
                        .Where(x => x.StartsWith("Lorbenia.Zep.", StringComparison.OrdinalIgnoreCase)).ToList();
                    for (int i = 0; i < classes.Count; i++)
                    {
                        try
                        {
                            string asmPath, runtime;
                            regKeysForDelete.AddRange(searchRelevantRegKeys(hklmClassesKey, classes[i], out asmPath, out runtime));
                            if (!string.IsNullOrWhiteSpace(asmPath))
                            {
                                string output;
                                // not process Win32 in Interfaces and ActiveX
                                unregisterAssembly(asmPath, runtime.Substring(0, 4), out output);
                                log(string.Format("\t[{0}]: Path={1}: {2}", classes[i], asmPath, output));
                            }
                            else
                            {
                                log(string.Format("\t[{0}]: nema CodeBase.", classes[i]));
                            }
                        }
                        catch (Exception ex)
                        {
                            log(string.Format("\t[{0}]: {1}", classes[i], ex.Message));
                        }
                    }

                }
                else
                {
                    log("\thklmClassesKey == null");
                }
            }

            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            #region 5) Delete mimetypes
            // This step counts toward the thirteen progress steps before any MIME key is read.
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);

            log("Vyhladanie mimetypes v HKCR...");
            using (var hkcrMimeKey = Registry.ClassesRoot.OpenSubKey("MIME\\Database\\Content Type"))
            {
                if (hkcrMimeKey != null)
                {
                    var mimes = hkcrMimeKey.GetSubKeyNames().ToList()
                        .Where(x => x.StartsWith("application/x-lorbenia.zep.")).ToList();
                    for (int i = 0; i < mimes.Count; i++)
                    {
                        try
                        {
                            // Matching content-type keys are collected only for step 7; their
                            // values are not read.
                            var k = hkcrMimeKey.OpenSubKey(mimes[i], true);
                            if (k != null)
                            {
                                regKeysForDelete.Add(k);
                                log(string.Format("\t[{0}]: added to list for delete.", mimes[i]));
                            }
                            else
                            {
                                log(string.Format("\t[{0}]: unable to open key.", mimes[i]));
                            }

                        }
                        catch (Exception ex)
                        {
                            log(string.Format("\t[{0}]: {1}", mimes[i], ex.Message));
                        }
                    }
                }
                else
                {
                    log("\thklmMimeKey == null");
                }
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);

            log("Vyhladanie mimetypes v HKLM...");
            using (var hklmMimeKey = Registry.LocalMachine.OpenSubKey("Software\\Classes\\MIME\\Database\\Content Type"))
            {
                if (hklmMimeKey != null)
                {
                    var mimes = hklmMimeKey.GetSubKeyNames().ToList()
                        .Where(x => x.StartsWith("application/x-lorbenia.zep.")).ToList();
                    for (int i = 0; i < mimes.Count; i++)
                    {
                        try
                        {
                            var k = hklmMimeKey.OpenSubKey(mimes[i], true);
                            if (k != null)
                            {
                                regKeysForDelete.Add(k);
                                log(string.Format("\t[{0}]: added to list for delete.", mimes[i]));
                            }
                            else
                            {
                                log(string.Format("\t[{0}]: unable to open.", mimes[i]));
                            }
                        }
                        catch (Exception ex)
                        {
                            log(string.Format("\t[{0}]: {1}", mimes[i], ex.Message));
                        }
                    }
                }
                else
                {
                    log("\thklmMimeKey == null");
                }
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            #region 6) Delete vendor reg keys
            log("Vyhladanie Lorbenia kluca v HKLM...");
            // Opened read-only; deleteRegistryKey uses only the key's name and reopens its parent
            // writable, so write access is not needed here.
            var hklmLorbeniaKey = Registry.LocalMachine.OpenSubKey("Software\\Lorbenia");
            if (hklmLorbeniaKey != null)
            {
                regKeysForDelete.Add(hklmLorbeniaKey);
                log("\thklmLorbeniaKey added to list for delete.");
            }
            else
            {
                log("\thklmLorbeniaKey == null");
            }
            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            #region 7) Deleting keys

            log("Odstranenie klucov z registrov...");
            for (int i = 0; i < regKeysForDelete.Count; i++)
            {
                var key = regKeysForDelete[i];
                // The name is read before deleteRegistryKey closes the key, so both outcome
                // messages can show which key was meant.
                var keyName = key.ToString();
                try
                {

                    string output;
                    // Keys are deleted in the order collected. A duplicate or a child already
                    // removed with its parent's tree fails on the missing-key check and is logged
                    // as an error.
                    if (deleteRegistryKey(key, out output))
                        log(string.Format("\t[{0}]: RegistryKey deleted.", keyName));
                    else
                        log(string.Format("\t[{0}]: RegistryKey deleting error: {1}", keyName, output));
                }
                catch (Exception ex)
                {
                    log(string.Format("\t[{0}]: exception: {1}", keyName, ex.Message));
                }
            }

            pbProcess.PerformStep();
            log("Hotovo!" + Environment.NewLine);
            #endregion

            var endTime = DateTime.Now;
            var duration = endTime - startTime;
            log(string.Format("Ukoncenie procesu: {0} ({1} ms)", endTime.ToString(), (int)duration.TotalMilliseconds));

            try
            {
                // The file is named "log" plus the current time as yyyyMMddHHmmss with a .txt
                // extension, in the executable's folder. If the write fails, for example because
                // the folder is not writable, the failure is noted only in the text box.
                var path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "log" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
                File.WriteAllText(path, tbLog.Text);
                log(string.Format("Log bol ulozeny do suboru {0}", path));
            }
            catch
            {
                log("Log sa nepodarilo ulozit.");
            }

            // btnDone sits at the same place as btnRun, so the run cannot be started a second time
            // in the same session.
            btnDone.Visible = true;
            btnRun.Visible = false;
        }

        /// <summary>
        /// Runs regasm with the quoted path and /u, waits for it to exit, then keeps only the last
        /// non-empty output line. Success means that line equals the success text. If regasm prints
        /// nothing, Last throws and the caller's catch logs it.
        /// </summary>
        private bool unregisterAssembly(string filePath, string runtime, out string err)
        {
            err = "Types un-registered successfully";
            var args = "\"" + filePath + "\" /u";

            var process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            // Only the exact "v4.0" selects the .NET 4 tool; "" and "v2.0" both select the .NET 2
            // tool.
            process.StartInfo.FileName = runtime == "v4.0" ? regAsmPath4 : regAsmPath2;
            process.StartInfo.Arguments = args;
            if (Environment.OSVersion.Version.Major >= 6)
                process.StartInfo.Verb = "runas";

            process.Start();
            process.WaitForExit();

            err = process.StandardOutput.ReadToEnd();
            process.Close();

            err = err.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Last();
            return err == "Types un-registered successfully";
        }

        /// <summary>
        /// Runs regsvr32 with /u /s and returns its captured standard output in err; the return
        /// value is true whatever the tool reports.
        /// </summary>
        private bool unregisterAssemblyWin32(string filePath, out string err)
        {
            err = "Types un-registered successfully";
            var args = "/u /s \"" + filePath + "\"";

            var process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.FileName = regSvr32Path;
            process.StartInfo.Arguments = args;
            if (Environment.OSVersion.Version.Major >= 6)
                process.StartInfo.Verb = "runas";

            process.Start();
            process.WaitForExit();

            err = process.StandardOutput.ReadToEnd();
            process.Close();

            return true;
        }

        /// <summary>
        /// Deletes the assembly-name folder recursively; an AsmInfo without a Directory is left
        /// alone.
        /// </summary>
        private void removeAssemblyFromGac(AsmInfo asm)
        {
            var dir = asm.Directory;
            if (dir == null)
                return;

            dir.Delete(true);
        }

        /// <summary>
        /// Collects the ProgID key, its CurVer target and its CLSID key, all opened writable for
        /// later deletion. asmPath is the CodeBase file path for mscoree-hosted classes (null when a
        /// class has none, as in the GAC), otherwise the raw InprocServer32 default value. runtime is
        /// set only for mscoree-hosted classes. A failed read is logged and ends the search.
        /// </summary>
        private List<RegistryKey> searchRelevantRegKeys(RegistryKey root, string progId, out string asmPath, out string runtime)
        {
            var keysForRemove = new List<RegistryKey>();
            asmPath = null;
            runtime = null;

            try
            {

                if (root == null)
                    return keysForRemove;

                // The ProgID key is kept open and owned by the caller's list until step 7;
                // returning early still hands back whatever keys were collected so far.
                var progIdKey = root.OpenSubKey(progId, true);
                if (progIdKey == null)
                    return keysForRemove;

                keysForRemove.Add(progIdKey);
                // opening CurVer subkey
                var curVerKey = progIdKey.OpenSubKey("CurVer");
                if (curVerKey != null)
                {
                    // A missing default value leaves curVerValue null, and the CLSID is still searched.
                    var curVerValue = curVerKey.GetValue("")?.ToString();
                    curVerKey.Close();
                    if (!string.IsNullOrWhiteSpace(curVerValue))
                    {
                        var curVerProgIdKey = root.OpenSubKey(curVerValue, true);
                        if (curVerProgIdKey != null)
                            keysForRemove.Add(curVerProgIdKey);
                    }
                }

                var clsIdKey = progIdKey.OpenSubKey("CLSID");
                if (clsIdKey == null)
                    return keysForRemove;

                var clsIdKeyValue = clsIdKey.GetValue("")?.ToString();
                clsIdKey.Close();
                if (!string.IsNullOrWhiteSpace(clsIdKeyValue))
                {
                    // The CLSID default value is a class GUID string, looked up under root\CLSID.
                    var clsKey = root.OpenSubKey("CLSID\\" + clsIdKeyValue, true);
                    if (clsKey == null)
                        return keysForRemove;

                    keysForRemove.Add(clsKey);
                    var inprocServerKey = clsKey.OpenSubKey("InprocServer32");
                    if (inprocServerKey != null)
                    {
                        asmPath = inprocServerKey.GetValue("")?.ToString();
                        if (asmPath == "mscoree.dll")
                        {
                            asmPath = inprocServerKey.GetValue("CodeBase")?.ToString();
                            if (asmPath != null && asmPath.StartsWith("file:///"))
                                asmPath = asmPath.Replace("file:///", "").Replace("/", "\\");

                            // For example "v4.0.30319"; callers use its first four characters.
                            runtime = inprocServerKey.GetValue("RuntimeVersion")?.ToString();
                        }
                        inprocServerKey.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                log(string.Format("\t[{0}]: {1}", progId, ex.Message));
            }
            return keysForRemove;
        }

        /// <summary>
        /// Rebuilds the key's path from its name and deletes the whole tree from its parent. Only
        /// HKEY_CLASSES_ROOT and HKEY_LOCAL_MACHINE are recognized; any other hive leaves root
        /// null, and the resulting exception is returned as a false result with its message.
        /// </summary>
        private bool deleteRegistryKey(RegistryKey key, out string err)
        {
            err = "";
            try
            {
                var path = key.ToString();
                key.Close();
                RegistryKey root = null;
                if (path.StartsWith("HKEY_CLASSES_ROOT\\"))
                {
                    path = path.Replace("HKEY_CLASSES_ROOT\\", "");
                    root = Registry.ClassesRoot;
                }
                else if (path.StartsWith("HKEY_LOCAL_MACHINE\\"))
                {
                    path = path.Replace("HKEY_LOCAL_MACHINE\\", "");
                    root = Registry.LocalMachine;
                }

                // For "CLSID\{X}", the parent is "CLSID\" and the child is "{X}". For a top-level
                // key such as "Some.ProgId", lastIndx is -1, so the parent is "" (the root itself)
                // and the child is the whole name.
                var lastIndx = path.LastIndexOf('\\');
                var parentKey = path.Substring(0, lastIndx + 1);
                var sourceSubKeyName = path.Substring(lastIndx + 1);

                var parent = root.OpenSubKey(parentKey, true);
                // Passing true throws when the subkey no longer exists; that is how a key already
                // removed earlier ends up as a false result.
                parent.DeleteSubKeyTree(sourceSubKeyName, true);
                parent.Close();
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every step, including searchRelevantRegKeys, writes here, and this text is what gets
        /// saved to the log file at the end.
        /// </summary>
        private void log(string message)
        {
            tbLog.AppendText(message + Environment.NewLine);
        }

        /// <summary>
        /// Ends the application once the run has finished and this button has replaced Run.
        /// </summary>
        private void btnDone_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
