using Recreation.CommonLibrary;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Recreation.Tests
{
    /// <summary>
    /// Points the program's data folder at a fresh temporary folder before any test runs.
    /// </summary>
    internal static class TestEnvironment
    {
        public static string Root { get; private set; }

        [ModuleInitializer]
        internal static void Initialize()
        {
            Root = Path.Combine(Path.GetTempPath(), "memospace-tests-" + Guid.NewGuid().ToString("N"));
            CommonContext.CommonPathItem.ProgramDataPath = Path.Combine(Root, "ProgramData");
            CommonContext.CommonPathItem.LocalUserPath = Path.Combine(Root, "LocalUser");
        }
    }
}
