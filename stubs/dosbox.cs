// Stand-in for DOSBox, compiled into game/dosbox.exe: writes the command line it was given to
// dosbox.log in its working folder and prints it.
using System;
using System.IO;
using System.Linq;

static class DOSBox
{
    static void Main(string[] args)
    {
        var commandLine = String.Join(" ", args.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));
        File.WriteAllText("dosbox.log", commandLine);
        Console.WriteLine(commandLine);
    }
}
