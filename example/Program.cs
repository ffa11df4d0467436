// The start: does the engine's part for the game's scripts. Builds the scene, runs frames and
// takes a player's commands on standard input between frames.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using StandIn;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Without an argument the game talks to a server on the local machine.
            string serverUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            // The engine is reset before anything is built, so the scene's objects are the only
            // ones Commands sees.
            Engine.Reset();
            GameScene scene = GameScene.Build(serverUrl, Path.Combine(AppContext.BaseDirectory, "Data"));
            Commands commands = new Commands(scene);

            BlockingCollection<string> input = new BlockingCollection<string>();
            // Console reading runs on its own thread, so frames keep running while no line has
            // been typed. End of input marks the queue complete.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    input.Add(line);
                }
                input.CompleteAdding();
            });
            // A background thread does not keep the process alive, so returning from Main ends the
            // program even while ReadLine is blocked.
            reader.IsBackground = true;
            reader.Start();

            Console.WriteLine("Game started against " + serverUrl + ". " + Commands.HELP);
            // Only now is the root activated, after every serialized field has been set.
            scene.Activate();
            // Each pass runs one frame of 1/60 s and takes at most one command. IsCompleted
            // becomes true only once input has ended and every queued line has been taken, so
            // lines piped in are all run unless "quit" comes first.
            while (!input.IsCompleted)
            {
                Engine.RunFor(1 / 60.0);
                if (input.TryTake(out string line))
                {
                    // With redirected input the commands are echoed, so the output reads as a
                    // transcript.
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    if (!commands.Execute(line))
                    {
                        break;
                    }
                }
            }
        }
    }
}
