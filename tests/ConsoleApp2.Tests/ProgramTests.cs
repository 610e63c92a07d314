/*
 * Starts the built ConsoleApp2 as a child process on a fresh temp folder, with ZEBRA_USB_PRINTER
 * pointing at a file in that folder, then drops CSV files into it and checks which ZPL labels
 * reach that file and which CSVs remain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ConsoleApp2.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Builds the exact ZPL expected for one label, with the panel and activation code on the
        /// lower line and the number as barcode and text above.
        /// </summary>
        static string Label(string pNumber, string activationCode, string panel)
        {
            return $"^XA^PW319^FT29,106^A0N,29,28^FH\\^FD{panel}^FS^FT210,43^A0N,33,33^FH\\^FDHS^FS^BY2,3,30^FT29,77^BCN,,N,N^FD>:{pNumber}^FS^FT29,43^A0N,33,33^FH\\^FD{pNumber}^FS^FT177,106^A0N,29,28^FH\\^FD{activationCode}^FS^PQ1,0,1,Y^XZ";
        }

        [Fact]
        public void PrintsOneLabelPerDataLineAndDeletesTheFile()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var printer = folder + "/printer";
            var kept = folder + "/kept.csv";
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ConsoleApp2.dll"));
            start.ArgumentList.Add(folder);
            start.Environment["ZEBRA_USB_PRINTER"] = printer;
            using var program = Process.Start(start);
            Thread.Sleep(5000);
            // Written while no printer file exists yet, so the test expects this CSV to survive
            // untouched.
            File.WriteAllText(kept, "P0;X0;CBC\n");
            Thread.Sleep(3000);
            File.WriteAllText(printer, "");
            var csv = folder + "/export.csv";
            // Header, two full rows and a two-field row; only P100 and P200 are expected as
            // labels.
            File.WriteAllText(csv, "Labornummer;Test-ID;Test\nP100;A1;CBC\nP200;B2;Ferritin\nP300;C3\n");
            Thread.Sleep(3000);
            // A blank line on stdin is expected to end the program within five seconds.
            program.StandardInput.WriteLine();
            Assert.True(program.WaitForExit(5000));
            Assert.False(File.Exists(csv));
            Assert.True(File.Exists(kept));
            Assert.Equal(Label("P100", "A1", "CBC") + Label("P200", "B2", "Ferritin"), File.ReadAllText(printer));
        }
    }
}
