using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DSuitePreCleaner.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit build one CleanupRun for all tests in this class and dispose it
    /// after the last one.
    /// </summary>
    public class FixToolTests : IClassFixture<CleanupRun>
    {
        readonly CleanupRun run;

        public FixToolTests(CleanupRun run)
        {
            this.run = run;
        }

        /// <summary>
        /// OpenSubKey gives null for a missing subkey, so a missing key reads as false; the using
        /// block closes any key that was opened.
        /// </summary>
        static bool Exists(RegistryKey root, string name)
        {
            using (var key = root.OpenSubKey(name))
                return key != null;
        }

        string Gac(string relativePath)
        {
            return Path.Combine(run.WinDir, relativePath);
        }

        #region The jobs

        [Fact]
        public void WindowOpensRunsAndHotovoClosesIt()
        {
            // This second window is never run, so it shows the starting state that run.Form no
            // longer has.
            using (var fresh = new frmMain())
            {
                fresh.Show();
                Assert.Equal("FixTool", fresh.Text);
                // The expected label text comes from the form's own resources, and the whitespace
                // check makes sure that resource is really there.
                var text = new ComponentResourceManager(typeof(frmMain)).GetString("label1.Text");
                Assert.False(string.IsNullOrWhiteSpace(text));
                Assert.Equal(text, fresh.Controls["label1"].Text);
                Assert.Equal("", fresh.Controls["tbLog"].Text);
                Assert.Equal(0, ((ProgressBar)fresh.Controls["pbProcess"]).Value);
                Assert.True(fresh.Controls["btnRun"].Visible);
                Assert.False(fresh.Controls["btnDone"].Visible);
            }

            var progress = (ProgressBar)run.Form.Controls["pbProcess"];
            // A full progress bar after the fixture's click shows the run went to its end.
            Assert.Equal(progress.Maximum, progress.Value);
            Assert.False(run.Form.Controls["btnRun"].Visible);
            Assert.True(run.Form.Controls["btnDone"].Visible);
            CleanupRun.Click(run.Form, "btnDone");
            Assert.False(run.Form.Visible);
        }

        [Fact]
        public void GacAssembliesAreListedUnregisteredAndDeleted()
        {
            Assert.Contains("Lorbenia.Zep.Core, PublicKey=a1b2c3d4e5f60718, Version=1.0.0.0, CLR=\n", run.Log);
            Assert.Contains("Lorbenia.Zep.Native, PublicKey=a1b2c3d4e5f60718, Version=4.1.0.0, CLR=v4.0\n", run.Log);
            Assert.Contains("Lorbenia.Zep.Signer, PublicKey=a1b2c3d4e5f60718, Version=4.2.0.0, CLR=v4.0\n", run.Log);
            Assert.DoesNotContain("Other.Library", run.Log);
            // Indices 0 to 2 stand for the three listed assemblies, and each one gets the regasm
            // stub's success line and a deletion.
            for (int i = 0; i < 3; i++)
            {
                Assert.Contains(string.Format("\t[{0}]: Types un-registered successfully\n", i), run.Log);
                Assert.Contains(string.Format("\t[{0}]: zmazane.\n", i), run.Log);
            }
            Assert.False(Directory.Exists(Gac("assembly/GAC_MSIL/Lorbenia.Zep.Core")));
            Assert.False(Directory.Exists(Gac("Microsoft.NET/assembly/GAC_64/Lorbenia.Zep.Native")));
            Assert.False(Directory.Exists(Gac("Microsoft.NET/assembly/GAC_MSIL/Lorbenia.Zep.Signer")));
            Assert.True(Directory.Exists(Gac("assembly/GAC_32/Other.Library/2.0.0.0__0123456789abcdef")));
            // A vendor folder that holds no version folder with an assembly is left in place.
            Assert.True(Directory.Exists(Gac("assembly/GAC_MSIL/Lorbenia.Zep.Stray/notes")));
        }

        [Fact]
        public void ProgIdsAreUnregisteredAndTheirKeysDeleted()
        {
            // Path comes from the CodeBase URI, and the text after it is the regasm stub's answer
            // for a real assembly.
            Assert.Matches(@"\[DSig\.XadesSig\]: AsmType=NET Path=\S+Lorbenia\.Zep\.Com\.dll: Types un-registered successfully", run.Log);
            // Nothing is checked after the colon, because the regsvr32 stub prints nothing when
            // given /s.
            Assert.Matches(@"\[DSig\.PngPluginAtl\]: AsmType=Win32 Path=\S+DSigPngAtl\.dll: ", run.Log);
            Assert.False(Exists(Registry.ClassesRoot, "DSig.XadesSig"));
            Assert.False(Exists(Registry.ClassesRoot, "DSig.XadesSig.1"));
            Assert.False(Exists(Registry.ClassesRoot, "CLSID\\" + CleanupRun.NetClsId));
            Assert.False(Exists(Registry.LocalMachine, "Software\\Classes\\DSig.PngPluginAtl"));
            Assert.False(Exists(Registry.LocalMachine, "Software\\Classes\\CLSID\\" + CleanupRun.Win32ClsId));
            Assert.Matches(@"(?i)\[HKEY_CLASSES_ROOT\\DSig\.XadesSig\]: RegistryKey deleted\.", run.Log);
            // The GAC server has no CodeBase, so the mscoree.dll default value is never logged as
            // a path, but its CLSID key is still deleted.
            Assert.Contains("\t[DSig.PngPlugin]: nema CodeBase.\n", run.Log);
            Assert.DoesNotContain("mscoree.dll", run.Log);
            Assert.False(Exists(Registry.ClassesRoot, "CLSID\\" + CleanupRun.GacServerClsId));
        }

        [Fact]
        public void VendorClassesAreUnregisteredAndTheirKeysDeleted()
        {
            // The log names the class in lower case.
            Assert.Matches(@"\[lorbenia\.zep\.signer\]: Path=\S+Lorbenia\.Zep\.Com\.dll: Types un-registered successfully", run.Log);
            Assert.False(Exists(Registry.ClassesRoot, "Lorbenia.Zep.Signer"));
            Assert.False(Exists(Registry.ClassesRoot, "CLSID\\" + CleanupRun.ClassClsId));
            Assert.False(Exists(Registry.LocalMachine, "Software\\Classes\\Lorbenia.Zep.Verifier"));
            Assert.False(Exists(Registry.LocalMachine, "Software\\Classes\\CLSID\\" + CleanupRun.ClassClsId));
            Assert.True(Exists(Registry.ClassesRoot, "Other.Class"));
        }

        [Fact]
        public void VendorKeyIsDeleted()
        {
            Assert.False(Exists(Registry.LocalMachine, "Software\\Lorbenia"));
            Assert.True(Exists(Registry.LocalMachine, "Software\\Other"));
        }

        [Fact]
        public void LogIsSavedBesideTheExecutable()
        {
            Assert.Equal(Path.GetDirectoryName(Application.ExecutablePath), Path.GetDirectoryName(run.SavedLogPath));
            Assert.Matches(@"^log\d{14}\.txt$", Path.GetFileName(run.SavedLogPath));
            var saved = File.ReadAllText(run.SavedLogPath);
            Assert.StartsWith("Spustenie ", saved);
            // The saved file holds everything up to the line that names the file, so that last
            // line appears only in the window.
            Assert.Equal(saved + "Log bol ulozeny do suboru " + run.SavedLogPath + "\n", run.Log);
        }

        #endregion

        #region Rules the jobs rest on

        [Fact]
        public void RegasmErrorIsLoggedForAMissingAssembly()
        {
            // The regasm stub's error for a missing file is logged as it is, and the CLSID key is
            // still deleted.
            Assert.Matches(@"\[DSig\.XmlPlugin\]: AsmType=NET Path=\S+Missing\.dll: RegAsm : error RA0000 : Unable to locate input assembly '\S+Missing\.dll' or one of its dependencies\.", run.Log);
            Assert.False(Exists(Registry.ClassesRoot, "CLSID\\" + CleanupRun.MissingServerClsId));
        }

        [Fact]
        public void ProgIdWhoseClsIdNamesNoKeyLosesOnlyItsOwnKey()
        {
            // The CLSID value names no key, so only the ProgID key goes and the unrelated
            // OtherClsId key stays.
            Assert.Contains("\t[DSig.TxtPlugin]: nema CodeBase.", run.Log);
            Assert.False(Exists(Registry.ClassesRoot, "DSig.TxtPlugin"));
            Assert.True(Exists(Registry.ClassesRoot, "CLSID\\" + CleanupRun.OtherClsId));
        }

        [Fact]
        public void KeyCollectedTwiceLogsTheDeletionErrorTheSecondTime()
        {
            // Both PDF ProgIDs point to SharedClsId, so its key is taken twice: first it is
            // deleted, then the second delete fails, and the search starting at first checks that
            // order.
            var name = "[HKEY_CLASSES_ROOT\\CLSID\\" + CleanupRun.SharedClsId + "]: RegistryKey ";
            var first = run.Log.IndexOf(name + "deleted.", StringComparison.OrdinalIgnoreCase);
            Assert.True(first >= 0);
            Assert.True(run.Log.IndexOf(name + "deleting error: ", first, StringComparison.OrdinalIgnoreCase) > first);
            Assert.False(Exists(Registry.ClassesRoot, "DSig.PdfPlugin"));
            Assert.False(Exists(Registry.ClassesRoot, "DSig.PdfBpPlugin"));
        }

        #endregion
    }
}
