// Stands in for the Unity player: loads level 0 (a main camera and CM3GameInit), then runs frames
// at the target frame rate and reads typed commands from standard input as mouse and keyboard:
//   click x y | down x y | move x y | up x y | rclick x y     (world coordinates)
//   key <KeyCode> | key ctrl+<KeyCode> | type <text, \b = Backspace> | ui <object>
//   wait <seconds> | show [path] | quit
// `quit` and the end of the input quit as Application.Quit does. Arguments `width height` set the
// screen (default 1024x768; a portrait screen picks level 2).
using System;
using System.Collections.Generic;
using System.Threading;

namespace GemsMatch3Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Queue<string> commands = new Queue<string>();
            Thread reader = new Thread(delegate()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lock (commands) commands.Enqueue(line);
                lock (commands) commands.Enqueue("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            if (args.Length == 2) UnityEngine.EngineHost.SetScreen(int.Parse(args[0]), int.Parse(args[1]));
            Host.RealTime = true;
            Host.Start();
            while (!UnityEngine.EngineHost.QuitRequested)
            {
                string command = null;
                lock (commands)
                    if (commands.Count > 0) command = commands.Dequeue();
                if (command == null) Host.Step();
                else if (!Host.Run(command)) break;
            }
            Host.Quit();
            System.Windows.Forms.Application.Exit();
            // Mono's shutdown runs the managers' logging finalizers after it has closed stdout
            Console.Out.Flush();
            Console.SetOut(System.IO.TextWriter.Null);
            Console.SetError(System.IO.TextWriter.Null);
            return 0;
        }
    }
}
