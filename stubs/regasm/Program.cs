// Stand-in for the Windows tool regasm.exe (Microsoft.NET\Framework\<version>\regasm.exe) on machines
// without Windows. Only the call that FixTool makes is handled: regasm "<path>" /u. The answer comes from
// the file given: a .NET assembly is "un-registered", anything else gets regasm's error RA0000.
using System;
using System.IO;
using System.Reflection;

namespace RegAsmStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : "";
            try
            {
                AssemblyName.GetAssemblyName(path);
            }
            catch (Exception)
            {
                Console.WriteLine("RegAsm : error RA0000 : Unable to locate input assembly '" + path + "' or one of its dependencies.");
                return 100;
            }

            // The banner names the framework folder this copy stands in, as the real tool names its version.
            var folder = Path.GetFileName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            Console.WriteLine("Assembly Registration Utility stand-in, " + folder);
            Console.WriteLine();
            Console.WriteLine("Types un-registered successfully");
            return 0;
        }
    }
}
