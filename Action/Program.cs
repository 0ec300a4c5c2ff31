using System;
using System.Linq;

namespace Action
{
    class Program
    {
        static void Main(string[] args)
        {
            //First get the computer's 'Architecture' (a 32-bit process on 64-bit Windows finds it in
            //PROCESSOR_ARCHITEW6432, its PROCESSOR_ARCHITECTURE being x86)
            string arch = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") ?? Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

            // Any architecture value containing "64" picks the 64-bit installer; everything else
            // gets the 32-bit one.
            if (arch.Contains("64"))  //64 Bit
            {
                // args[0] is joined directly to the file name, so it must end with a path
                // separator.
                System.Diagnostics.Process.Start(args[0] + "DPInst64.exe");
            }
            else //32 Bit
            {
                System.Diagnostics.Process.Start(args[0] + "DPInst32.exe");
            }
        }
    }
}
