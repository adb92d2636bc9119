/*
 * Starts the sync engine stand-in (SyncEngine.cs) as the app starts the sync program, with the sync
 * folder in hex: dotnet run --project stubs/sync -- <folder in hex>
 * It serves the pipe MemoSpaceSyncPipe, and pushes to the app's pipe MemoSpaceSyncTran, until the
 * app sends the exit message.
 */
using System;
using System.Text;

namespace SyncStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = args.Length > 0 ? Encoding.UTF8.GetString(Convert.FromHexString(args[0])) : null;
            using (SyncEngine engine = new SyncEngine(folder).Start())
            {
                Console.WriteLine("sync engine stand-in serving the pipe " + SyncEngine.PipeName + (folder == null ? string.Empty : " for " + folder));
                engine.WaitForExit();
            }

            return 0;
        }
    }
}
