// Starts the game as Unity would: loads the scene, then runs the commands typed on standard input,
// one per line, until quit or the end of input. An exception is printed, as Unity's console
// would, and the game goes on.
using System;

Scene scene = Scene.Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        if (!scene.Do(line)) break;
    }
    catch (Exception e)
    {
        Console.WriteLine("Exception: " + e.GetBaseException().Message);
    }
}
