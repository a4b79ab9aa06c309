/*
 * Runs the whole upload end to end: writes readings and one already-sent production, starts the
 * stubs process on a free port, runs Program.Main against it, then compares the productions file
 * line by line.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace InwerterApp.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Main_PrzesylaNieprzeslaneGodzinyDoBiezacej()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string readings = Path.Combine(dir, "readings.csv");
            string productions = Path.Combine(dir, "productions.csv");
            DateTime now = DateTime.Now;
            DateTime dwaDniTemu = DateTime.Today.AddDays(-2);
            Func<DateTime, int, string> linia = (d, h) => "zrodlo-testowe;" + d.ToString("yyyyMMdd") + ";" + h + ";";

            // odczyt co 15 minut o wartości równej jego numerowi w dniu: cały dzień sprzed dwóch dni, dziś do teraz, wczoraj nic
            var odczyty = Enumerable.Range(0, 96).Select(i => dwaDniTemu.AddMinutes(15 * i))
                .Concat(Enumerable.Range(0, 96).Select(i => DateTime.Today.AddMinutes(15 * i)).Where(t => t <= now));
            // Each value is the reading's index in its day, so hour sums are predictable; for
            // example, 10:15 gives 41.
            File.WriteAllLines(readings, odczyty.Select(t => t.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ";" + (t.Hour * 4 + t.Minute / 15)));
            // Hour 10 two days ago becomes the last sent hour, so the upload should resume at hour
            // 11.
            File.WriteAllLines(productions, new[] { linia(dwaDniTemu, 10) + "7" });

            // Port 0 makes the system pick a free port, which is released so the stubs process can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var stubs = Process.Start(new ProcessStartInfo("dotnet", $"Stubs.dll --urls {url} --readings \"{readings}\" --productions \"{productions}\"")
                { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
            try
            {
                string line;
                // Waits for the listening message so Main does not call the stubs before they
                // serve.
                while ((line = stubs.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on"))
                    ;

                Environment.SetEnvironmentVariable("INVERTER_URL", url + "/solar_api/v1/");
                Environment.SetEnvironmentVariable("API_URL", url + "/api/");
                Environment.SetEnvironmentVariable("SOURCE_ENERGY_GUID", "zrodlo-testowe");
                Program.Main(new string[0]);
            }
            finally
            {
                // Kills the stubs even when Main throws, so the process does not outlive the test.
                stubs.Kill();
            }

            // godzina H to odczyty po H:00 do (H+1):00 włącznie
            Func<int, int> suma = h => Enumerable.Range(4 * h + 1, 4).Where(i => i < 96).Sum();
            // Hour 11 is 45+46+47+48 = 186; hour 23 is only 93+94+95, since index 96 belongs to
            // the next day. Yesterday has no lines, and today runs from hour 1 to the hour before
            // the current one.
            var oczekiwane = new[] { linia(dwaDniTemu, 10) + "7" }
                .Concat(Enumerable.Range(11, 13).Select(h => linia(dwaDniTemu, h) + suma(h)))
                .Concat(Enumerable.Range(1, Math.Max(0, now.Hour - 1)).Select(h => linia(DateTime.Today, h) + suma(h)));
            Assert.Equal(oczekiwane, File.ReadAllLines(productions));
        }
    }
}
