/*
 * Lists the assemblies installed in the old and .NET 4 GAC folders by walking their three
 * directory levels: architecture folders, assembly-name folders, then version folders.
 * GetAssemblyList gathers the architecture folders from both roots, and addAssembly passes each
 * version folder to GetAssemblyInfo. GetAssemblyInfo reads the architecture, name and version
 * details from the folder names. Results build up in one shared list that each GetAssemblyList
 * call clears first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DSuitePreCleaner
{
    class AssemblyGacSearch
    {
        /// <summary>
        /// The same list object is cleared and returned by every GetAssemblyList call, so a second
        /// call empties the list a caller got from the first.
        /// </summary>
        private List<AsmInfo> assemblies;
        public AssemblyGacSearch() { assemblies = new List<AsmInfo>(); }

        /// <summary>
        /// Either root may be null and is then skipped. Each entry of topDirs is an architecture
        /// folder, each of its children is an assembly-name folder, and addAssembly walks the
        /// version folders below that.
        /// </summary>
        public List<AsmInfo> GetAssemblyList(DirectoryInfo gacDir2, DirectoryInfo gacDir4)
        {
            var topDirs = new List<DirectoryInfo>();
            if (gacDir2 != null)
            {
                topDirs.AddRange(gacDir2.GetDirectories());
            }

            if (gacDir4 != null)
            {
                topDirs.AddRange(gacDir4.GetDirectories());
            }

            assemblies.Clear();
            if (topDirs == null)
                return null;

            foreach (var d in topDirs)
            {
                foreach (var d1 in d.GetDirectories())
                    addAssembly(d1);
            }

            return assemblies;
        }

        private void addAssembly(DirectoryInfo dir)
        {
            foreach (var d in dir.GetDirectories())
            {
                // Folders whose names do not split into three or four parts give null and are left
                // out.
                var asm = GetAssemblyInfo(d);
                if (asm != null)
                    assemblies.Add(asm);
            }
        }

        public AsmInfo GetAssemblyInfo(DirectoryInfo assemblyDir)
        {
            var asm = new AsmInfo();
            // Directory holds the assembly-name folder, not the version folder, so deleting it
            // removes every installed version of that assembly.
            asm.Directory = new DirectoryInfo(assemblyDir.Parent.FullName);
            var archName = assemblyDir.Parent.Parent.Name;
            // The grandparent is the architecture folder; for example, a name containing "_32"
            // gives "32bit", and a name matching none of the three tests leaves null.
            asm.ProcessArchitecture = archName.Contains("MSIL") ? "MSIL" : archName.Contains("_32") ? "32bit" : archName.Contains("_64") ? "64bit" : null;
            asm.AssemblyName = assemblyDir.Parent.Name;
            asm.AssemblyFilePath = Path.Combine(assemblyDir.FullName, assemblyDir.Parent.Name + ".dll");
            asm.LastModified = assemblyDir.Parent.LastWriteTime;

            var splits = assemblyDir.Name.Split("_".ToCharArray());
            if (splits.Length == 3)
            {
                asm.Version = splits[0];
                asm.Culture = splits[1];
                asm.PublicKey = splits[2];
                asm.CLRVersion = "";
            } else if (splits.Length == 4)
            {
                asm.Version = splits[1];
                asm.Culture = splits[2];
                asm.PublicKey = splits[3];
                asm.CLRVersion = splits[0];
            } else
            {
                return null;
            }

            return asm;
        }

        /// <summary>
        /// Searches the version folders directly under an assembly-name folder and returns the
        /// first whose version, culture and key parts match, ignoring any CLR prefix. It returns
        /// null for an empty path or when no folder matches.
        /// </summary>
        public static DirectoryInfo GetAssemblyDir(string assemblyPath, string version, string publicKey, string culture)
        {
            if (string.IsNullOrEmpty(assemblyPath))
                return null;

            var dirs = new DirectoryInfo(assemblyPath).GetDirectories();
            for (int i = 0; i < dirs.Length; i++)
            {
                var dir = dirs[i];
                var splits = dir.Name.Split("_".ToCharArray());
                if (splits.Length == 3)
                {
                    if (version == splits[0] && culture == splits[1] && publicKey == splits[2])
                        return dir;
                }
                else if (splits.Length == 4)
                {
                    if (version == splits[1] && culture == splits[2] && publicKey == splits[3])
                        return dir;
                }
            }

            return null;
        }
    }

    class AsmInfo
    {
        public string AssemblyName, PublicKey, Culture, ProcessArchitecture, Version;
        public DateTime LastModified;
        public DirectoryInfo Directory;
        public string CLRVersion;
        public string AssemblyFilePath;
    }
}
