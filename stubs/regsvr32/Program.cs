// Stand-in for the Windows tool regsvr32.exe (System32\regsvr32.exe) on machines without Windows.
// Only the call that FixTool makes is handled: regsvr32 /u /s "<path>". Silent, as /s asks; the exit
// code says whether the server file is there (0) or cannot be loaded (3).
using System.IO;

namespace RegSvr32Stub
{
    static class Program
    {
        static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[args.Length - 1] : "";
            return File.Exists(path) ? 0 : 3;
        }
    }
}
