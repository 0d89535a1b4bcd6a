// The start: reads the host's commands from standard input, one a line, and prints the screen after
// each. An optional first argument is the folder for the save files (default: the working directory).
using System;

static class Program {
    static void Main(string[] args) {
        if (args.Length > 0) UnityEngine.Application.persistentDataPath = args[0];
        // As the player does, the save folder is made when it is missing.
        System.IO.Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
        var host = new GameHost();
        string line;
        while (!host.quit && (line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            Console.Write(host.Run(line));
        }
    }
}
