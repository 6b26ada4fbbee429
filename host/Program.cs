// The start: `dotnet run --project host`. Loads "00 - Init", then reads commands from standard input,
// one a line, until quit or end of input: wait N, click NAME, stick X Y, key NAME, show, quit.
using System;
using System.Globalization;
using UnityEngine;

namespace MinotiaHost
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Scenes.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                try
                {
                    switch (p[0])
                    {
                        case "wait": Engine.Run(p.Length > 1 ? int.Parse(p[1]) : 1); break;
                        case "click": if (!Scenes.Click(p[1])) Console.WriteLine("no visible, enabled button named " + p[1]); break;
                        case "stick": Scenes.Stick(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture)); break;
                        case "key": Engine.PressKey(Enum.Parse<KeyCode>(p[1], true)); break;
                        case "show": Console.Write(Scenes.Show()); break;
                        case "quit": Engine.Quit(); return;
                        default: Console.WriteLine("commands: wait N, click NAME, stick X Y, key NAME, show, quit"); break;
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("bad command: " + e.Message);
                }
            }
            Engine.Quit();
        }
    }
}
