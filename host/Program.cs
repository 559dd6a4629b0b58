// The start: dotnet run --project host [-- SAVE_FOLDER]. Builds the scene, starts it and reads the
// commands of ../README.md from standard input until quit or the end of input.
using System;
using System.Globalization;
using System.IO;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
string saveFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
Console.WriteLine("Save folder: " + saveFolder);
SceneBuilder.BuildAndStart(saveFolder);
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    if (!Commands.Run(line, Console.Out))
    {
        return;
    }
}
Commands.Run("quit", Console.Out);
