/*
 * Starts the device stand-in (DeviceServer.cs): dotnet run --project stubs/device -- <folder> <port>
 * It prints the address and the session/token pairs the device accepts, and runs until stopped.
 */
using System;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[1], out port))
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/device -- <folder> <port>");
                return 2;
            }

            DeviceServer server = new DeviceServer(args[0], port).Start();
            Console.WriteLine("device stand-in listening on " + server.Url);
            Console.WriteLine("control: Cookie: ID=" + server.Session + "  Token: " + server.Token);
            Console.WriteLine("data:    Cookie: ID=" + server.DataSession + "  Token: " + server.DataToken);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
