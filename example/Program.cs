// The start: builds the scene that the scripts in src/ imply, loads it and runs it on commands typed one a
// line (see README.md), until Quit or the end of the input.
using System;
using UnityEngine;

GameScene.Build();
Console.WriteLine(Commands.Help);
Console.Write(Commands.Show());
string line;
while (!Application.hasQuit && (line = Console.ReadLine()) != null)
{
    Console.Write(Commands.Run(line));
}
