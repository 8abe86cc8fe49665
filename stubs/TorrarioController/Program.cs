// Stand-in for the TORRARIO service controller (an STM32 board behind a USB virtual COM port).
// socat runs it on a pseudo-terminal: it reads request lines on standard input and writes its answers
// on standard output, as the board does on its serial line.
//   TorrarioController.exe TABLE [EVENTS]
// TABLE is the variable table, one "NAME=VALUE" a line; it is read for each request and written back
// on each Set, so it always shows the board's state. "Get NAME" answers "R_Get NAME=VALUE", "Set
// NAME=VALUE" stores the value and answers "R_Set NAME=VALUE", "Get All" answers every variable; a name
// that is not in the table gets no answer. Each line written to the EVENTS FIFO is passed on to the port
// as it is, so a run or a test can press a key or raise a warning.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace TorrarioController
{
    internal static class Program
    {
        private static readonly object output = new object();
        private static TextWriter port;

        private static int Main(string[] args)
        {
            port = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true, NewLine = "\n" };
            if (args.Length > 1)
                new Thread(() => PassEvents(args[1])) { IsBackground = true }.Start();

            var input = new StreamReader(Console.OpenStandardInput());
            string line;
            while ((line = input.ReadLine()) != null)
                Answer(args[0], line.TrimEnd('\r'));
            return 0;
        }

        private static void Answer(string tablePath, string request)
        {
            var table = File.ReadAllLines(tablePath).Where(l => l.Contains('='))
                .Select(l => l.Split(new[] { '=' }, 2)).ToList();
            if (request == "Get All")
            {
                foreach (var entry in table)
                    Send($"R_Get {entry[0]}={entry[1]}");
            }
            else if (request.StartsWith("Get "))
            {
                var entry = table.FirstOrDefault(e => e[0] == request.Substring(4));
                if (entry != null)
                    Send($"R_Get {entry[0]}={entry[1]}");
            }
            else if (request.StartsWith("Set ") && request.Contains('='))
            {
                var parts = request.Substring(4).Split(new[] { '=' }, 2);
                var entry = table.FirstOrDefault(e => e[0] == parts[0]);
                if (entry == null)
                    return;
                entry[1] = parts[1];
                File.WriteAllLines(tablePath, table.Select(e => e[0] + "=" + e[1]));
                Send($"R_Set {parts[0]}={parts[1]}");
            }
        }

        private static void PassEvents(string fifoPath)
        {
            while (true)
            {
                using (var events = new StreamReader(fifoPath))
                {
                    string line;
                    while ((line = events.ReadLine()) != null)
                        Send(line);
                }
            }
        }

        private static void Send(string line)
        {
            lock (output)
                port.WriteLine(line);
        }
    }
}
