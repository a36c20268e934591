// Stand-in for the Android device: the host's part that loads the app and takes typed commands.
using System;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    return 0;
                }

                Console.WriteLine("error: no app loaded yet");
            }

            return 0;
        }
    }
}
