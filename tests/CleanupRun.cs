using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DSuitePreCleaner.Tests
{
    /// <summary>
    /// One run of Spustiť over a temporary stand-in Windows folder and a temporary Mono registry,
    /// seeded with what a previous installation leaves behind. The tests read what the run left.
    /// </summary>
    public class CleanupRun : IDisposable
    {
        public const string NetClsId = "{11111111-1111-1111-1111-111111111111}";
        public const string Win32ClsId = "{22222222-2222-2222-2222-222222222222}";
        public const string ClassClsId = "{33333333-3333-3333-3333-333333333333}";
        public const string OtherClsId = "{44444444-4444-4444-4444-444444444444}";
        public const string SharedClsId = "{55555555-5555-5555-5555-555555555555}";
        public const string MissingServerClsId = "{66666666-6666-6666-6666-666666666666}";
        public const string GacServerClsId = "{77777777-7777-7777-7777-777777777777}";

        public readonly string WinDir, Log, SavedLogPath;
        readonly string Root;
        public readonly frmMain Form;

        public CleanupRun()
        {
            Root = Path.Combine(Path.GetTempPath(), "fixtool-" + Guid.NewGuid().ToString("N"));
            // Mono reads its registry folder once, at the first registry call.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            WinDir = Path.Combine(Root, "windows");
            Environment.SetEnvironmentVariable("SystemRoot", WinDir);
            // The program reads a CodeBase file:///tmp/x as tmp\x (on Windows a drive follows file:///),
            // so it is found from the root.
            Environment.CurrentDirectory = Path.GetPathRoot(Root);

            var tools = AppDomain.CurrentDomain.BaseDirectory;
            CopyFile(Path.Combine(tools, "regasm.exe"), "Microsoft.NET/Framework/v2.0.50727/regasm.exe");
            CopyFile(Path.Combine(tools, "regasm.exe"), "Microsoft.NET/Framework/v4.0.30319/regasm.exe");
            CopyFile(Path.Combine(tools, "regsvr32.exe"), "System32/regsvr32.exe");

            // Any .NET assembly does for the GAC and the CodeBase; the program's own is at hand.
            var assembly = typeof(frmMain).Assembly.Location;
            CopyFile(assembly, "assembly/GAC_MSIL/Lorbenia.Zep.Core/1.0.0.0__a1b2c3d4e5f60718/Lorbenia.Zep.Core.dll");
            CopyFile(assembly, "assembly/GAC_32/Other.Library/2.0.0.0__0123456789abcdef/Other.Library.dll");
            Directory.CreateDirectory(Path.Combine(WinDir, "assembly/GAC_MSIL/Lorbenia.Zep.Stray/notes"));
            CopyFile(assembly, "Microsoft.NET/assembly/GAC_64/Lorbenia.Zep.Native/v4.0_4.1.0.0__a1b2c3d4e5f60718/Lorbenia.Zep.Native.dll");
            CopyFile(assembly, "Microsoft.NET/assembly/GAC_MSIL/Lorbenia.Zep.Signer/v4.0_4.2.0.0__a1b2c3d4e5f60718/Lorbenia.Zep.Signer.dll");
            var codeBase = CopyFile(assembly, "lib/Lorbenia.Zep.Com.dll");
            var win32Server = CopyFile(assembly, "System32/DSigPngAtl.dll");

            var hkcr = Registry.ClassesRoot;
            var hklmClasses = Registry.LocalMachine.CreateSubKey("Software\\Classes");
            // A listed ProgID with CurVer and a .NET server, and a Win32 one under HKLM.
            SeedProgId(hkcr, "DSig.XadesSig", NetClsId).CreateSubKey("CurVer").SetValue("", "DSig.XadesSig.1");
            SeedProgId(hkcr, "DSig.XadesSig.1", NetClsId);
            SeedNetServer(hkcr, NetClsId, codeBase);
            // A .NET server registered into the GAC has no CodeBase.
            SeedProgId(hkcr, "DSig.PngPlugin", GacServerClsId);
            SeedNetServer(hkcr, GacServerClsId, null);
            SeedProgId(hklmClasses, "DSig.PngPluginAtl", Win32ClsId);
            hklmClasses.CreateSubKey("CLSID\\" + Win32ClsId + "\\InprocServer32").SetValue("", win32Server);
            // Classes in both trees.
            SeedProgId(hkcr, "Lorbenia.Zep.Signer", ClassClsId);
            SeedNetServer(hkcr, ClassClsId, codeBase);
            SeedProgId(hklmClasses, "Lorbenia.Zep.Verifier", ClassClsId);
            hklmClasses.CreateSubKey("CLSID\\" + ClassClsId);
            // Error paths: a CodeBase that is not there, a CLSID with no key, a CLSID shared by two ProgIDs.
            SeedProgId(hkcr, "DSig.XmlPlugin", MissingServerClsId);
            SeedNetServer(hkcr, MissingServerClsId, Path.Combine(WinDir, "lib/Missing.dll"));
            SeedProgId(hkcr, "DSig.TxtPlugin", "{99999999-9999-9999-9999-999999999999}");
            SeedProgId(hkcr, "DSig.PdfPlugin", SharedClsId);
            SeedProgId(hkcr, "DSig.PdfBpPlugin", SharedClsId);
            hkcr.CreateSubKey("CLSID\\" + SharedClsId);
            // What is not the vendor's stays.
            hkcr.CreateSubKey("CLSID\\" + OtherClsId);
            hkcr.CreateSubKey("Other.Class");
            Registry.LocalMachine.CreateSubKey("Software\\Lorbenia\\Zep").SetValue("InstallDir", WinDir);
            Registry.LocalMachine.CreateSubKey("Software\\Other");

            Form = new frmMain();
            Form.Show();
            Click(Form, "btnRun");
            Log = Form.Controls["tbLog"].Text;
            SavedLogPath = Log.Split('\n').Select(l => l.Trim())
                .Where(l => l.StartsWith("Log bol ulozeny do suboru ")).Select(l => l.Substring(26)).FirstOrDefault();
        }

        public static void Click(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        string CopyFile(string source, string relativePath)
        {
            var path = Path.Combine(WinDir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(source, path);
            return path;
        }

        static RegistryKey SeedProgId(RegistryKey root, string progId, string clsId)
        {
            var key = root.CreateSubKey(progId);
            key.CreateSubKey("CLSID").SetValue("", clsId);
            return key;
        }

        static void SeedNetServer(RegistryKey root, string clsId, string assemblyFile)
        {
            var server = root.CreateSubKey("CLSID\\" + clsId + "\\InprocServer32");
            server.SetValue("", "mscoree.dll");
            if (assemblyFile != null)
                server.SetValue("CodeBase", new Uri(assemblyFile).AbsoluteUri);
            server.SetValue("RuntimeVersion", "v4.0.30319");
        }

        public void Dispose()
        {
            Form.Dispose();
            if (SavedLogPath != null)
                File.Delete(SavedLogPath);
            Directory.Delete(Root, true);
        }
    }
}
