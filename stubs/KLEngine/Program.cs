// Stand-in for the native engine (not the real engine): the runner.
// mono KLEngine.exe DIR START_SCENE INPUT
using System;
using System.IO;
using System.Runtime.CompilerServices;

// The tests reach the scripts and the engine in-process.
[assembly: InternalsVisibleTo("Tests")]

namespace KLEngine
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: KLEngine.exe DIR START_SCENE INPUT");
                return 2;
            }
            var engine = new Engine(args[0], Console.WriteLine);
            engine.Run(args[1], File.ReadAllLines(args[2]));
            return 0;
        }
    }
}
