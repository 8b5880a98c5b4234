using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// The libraries keep their files under the user's application-data folder; the tests
        /// give them a fresh one.
        /// </summary>
        [ModuleInitializer]
        internal static void Isolate()
        {
            var folder = Path.Combine(Path.GetTempPath(), "led-iq-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }
    }
}
