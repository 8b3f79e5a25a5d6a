/*
 * Runs the remote-control example's Main with console output captured in a StringWriter and checks
 * the client lines it prints. The finally block restores the real console even if Main throws, so
 * later tests still write to it.
 */
using System;
using System.IO;
using Xunit;

namespace ZALNERO.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void ExamplePrintsTheLevelTheDeviceSet()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                RemoteControlExample.Program.Main();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Client: battery level 80, status Full", output.ToString());
            Assert.Contains("Client: battery level changed to 42", output.ToString());
        }
    }
}
