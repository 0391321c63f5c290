// The host's part: plays the engine's role for the game's scripts (see README).
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.WriteLine("StoneBlast host");
    }
}
