using System;
using UnityEngine;

// Reads one command a line until the end of input or the game's Quit, then saves PlayerPrefs.
GameHost game = new GameHost();
string line;
while (!Host.quit && (line = Console.ReadLine()) != null)
{
    Console.Write(game.Run(line));
}
PlayerPrefs.Save();
