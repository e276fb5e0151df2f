using System;
using System.Text;

// The start: plays the Unity player's part, one typed command a line.
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        Host.Start();
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
        {
            Host.Run(line);
        }
    }
}
