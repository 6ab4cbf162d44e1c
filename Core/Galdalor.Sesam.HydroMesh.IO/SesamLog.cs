// The program's message log, opened at the start and closed at the end; used by HydroMesh's Program.
using System.Reflection;

namespace Galdalor.Sesam.HydroMesh.IO
{
    /// <summary>
    /// The message log of a run, <c>&lt;PROGRAM&gt;.MLG</c> in the current folder: the start with its arguments,
    /// what the run writes to the console meanwhile, and the end.
    /// </summary>
    public sealed class SesamLog
    {
        private readonly StreamWriter writer;
        private readonly TextWriter console;

        private SesamLog(string path)
        {
            writer = new StreamWriter(path) { AutoFlush = true };
            console = Console.Out;
            Console.SetOut(new Tee(console, writer));
        }

        public static SesamLog Current { get; private set; }

        public static void InitializeLog()
        {
            var program = Assembly.GetEntryAssembly()?.GetName().Name ?? "SESAM";
            Current = new SesamLog(program.ToUpperInvariant() + ".MLG");
            Current.writer.WriteLine($"{program} started {DateTime.Now:yyyy-MM-dd HH:mm:ss} {string.Join(' ', Environment.GetCommandLineArgs().Skip(1))}");
        }

        public void CloseLog()
        {
            Console.SetOut(console);
            writer.WriteLine($"Ended {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            writer.Dispose();
        }

        private sealed class Tee(TextWriter first, TextWriter second) : TextWriter
        {
            public override System.Text.Encoding Encoding => first.Encoding;

            public override void Write(char value)
            {
                first.Write(value);
                second.Write(value);
            }
        }
    }
}
