/*
 * Checks that after Logger.UseLogger a logged message reaches log.txt in the working directory,
 * preceded by the caller's member name between colons.
 */
using System;
using System.IO;
using PriraRa.Installer.Services;
using Xunit;

namespace PriraRa.Installer.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void DebugStartWritesCallerAndMessageToLogFile()
        {
            // A fresh GUID keeps an older log line from matching.
            var message = Guid.NewGuid().ToString();

            Logger.UseLogger();
            Logger.Log(message);

            Assert.Contains($":{nameof(DebugStartWritesCallerAndMessageToLogFile)}:{message}", File.ReadAllText("log.txt"));
        }
    }
}
