// The start: Unity would load the menu scene first; here the host does, then plays what the player
// types on standard input, a line each, and prints the screen after each line.
using System;
using Example;
using UnityEngine;

Player.Start();
Console.Write(Player.Screen());
string line;
while (!Player.hasQuit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Host.Run(Player.Do(line), Player.FrameStep);
    if (!Player.hasQuit) Console.Write(Player.Screen());
}
