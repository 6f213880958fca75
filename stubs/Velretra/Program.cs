// Stand-in for Velretra for Windows, the separate program that takes still images.
// It is not rebuilt here: it only says that NorvoVo started it, so that
// ShellService.LaunchVelretraWin ("Capture image") has something to launch.
using System;

namespace Velretra
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Velretra for Windows (stand-in) was started by NorvoVo.");
            Console.WriteLine("Press Enter to close.");
            Console.ReadLine();
        }
    }
}
