// Stand-in inwertera Fronius Primo 5000 (urządzenia, którego tu nie ma): Solar API GetArchiveData.cgi.
// Odczyty z pliku, jeden na linię "yyyy-MM-dd HH:mm;Wh", czas lokalny końca 15 minutowego przedziału.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace InwerterApp.Stubs
{
    public static class Inverter
    {
        public static void Map(WebApplication app, string readingsFile)
        {
            // archiwum jednego dnia (StartDate), klucze to sekundy od północy
            app.MapGet("/solar_api/v1/GetArchiveData.cgi", (string startDate) =>
            {
                DateTime day = DateTime.ParseExact(startDate, "d.M.yyyy", CultureInfo.InvariantCulture);

                var values = File.ReadLines(readingsFile)
                    .Select(line => line.Split(';'))
                    .Select(f => (Time: DateTime.ParseExact(f[0], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), Wh: decimal.Parse(f[1], CultureInfo.InvariantCulture)))
                    .Where(r => r.Time.Date == day)
                    .OrderBy(r => r.Time)
                    .Select(r => new string(' ', 24) + "\"" + (int)r.Time.TimeOfDay.TotalSeconds + "\" : " + r.Wh.ToString(CultureInfo.InvariantCulture))
                    .ToList();

                if (values.Count == 0)
                    return Results.NotFound();

                return Results.Text("{ \"Body\" : { \"Data\" : { \"inverter/1\" : { \"Data\" : { \"EnergyReal_WAC_Sum_Produced\" : { \"Unit\" : \"Wh\", \"Values\" : {\r\n"
                    + string.Join(",\r\n", values) + "\r\n    } } } } } } }", "application/json");
            });
        }
    }
}
