/*
 * Reads options, boots a GameHost and then feeds it text commands one per line, from standard
 * input or a script file. It echoes each command and prints any output, and sends "quit" itself if
 * the input ends first. Any bad option exits with code 2.
 */
using System;
using System.IO;

namespace Host
{
    /// <summary>Starts the game in the console: dotnet run --project host -- [--data DIR] [--seed N] [--screen WxH] [--script FILE].
    /// Commands are read one a line from standard input (or the script) and their output printed.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "data", script = null;
            int seed = 0, width = 640, height = 1136;
            for (int i = 0; i < args.Length; i++)
            {
                // Every option takes a value, so the argument after it is read as that value.
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = next; i++; break;
                    case "--seed": if (!int.TryParse(next, out seed)) return Usage(); i++; break;
                    case "--script": script = next; i++; break;
                    case "--screen":
                        // For example, "800X600" becomes "800x600", which sets width to 800 and
                        // height to 600. A lone "800" splits into one part and fails.
                        string[] wh = (next ?? "").ToLowerInvariant().Split('x');
                        if (wh.Length != 2 || !int.TryParse(wh[0], out width) || !int.TryParse(wh[1], out height)) return Usage();
                        i++;
                        break;
                    default: return Usage();
                }
                // This check runs after the case, so an option given last with no value fails
                // here, even for --data or --script.
                if (next == null) return Usage();
            }
            GameHost host = GameHost.Boot(data, seed, width, height);
            Console.WriteLine("ready");
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while (!host.HasQuit && (line = input.ReadLine()) != null)
            {
                // Blank lines and lines starting with "#" are skipped without being echoed.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                string output = host.Execute(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            // This makes sure that "quit" reaches the host once when the input ran out before any
            // quit command.
            if (!host.HasQuit) host.Execute("quit");
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: dotnet run --project host -- [--data DIR] [--seed N] [--screen WxH] [--script FILE]");
            return 2;
        }
    }
}
