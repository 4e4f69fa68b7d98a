// Stand-in SMAPI console: started with a mod's build folder, it loads the mod, raises GameLaunched
// and runs each line typed (or piped) in, until "quit" or the end of the input.
using StardewModdingAPI.Framework;

if (args.Length != 1)
{
    Console.WriteLine("Usage: dotnet run --project stubs/SMAPI -- <mod build folder>");
    return 1;
}

SmapiConsole smapi = SmapiConsole.Start(args[0]);
while (Console.ReadLine() is string line && smapi.Execute(line))
{
}
return 0;
