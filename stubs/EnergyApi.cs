// Stand-in API energii (serwera, którego tu nie ma): GenerationProduction/GetLastProductionDate i GenerationProduction/Add.
// Produkcje w pliku, jedna na linię "guid;dzień;godzina;produkcja". Tokenu nie sprawdza.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace InwerterApp.Stubs
{
    public static class EnergyApi
    {
        public record Item(int Day, int Hour, int Production);

        public record Generation(string SourceEnergyGuid, List<Item> Items);

        public static void Map(WebApplication app, string productionsFile)
        {
            File.AppendAllText(productionsFile, "");

            // ostatnia przesłana godzina jako yyyyMMddHH00, 0 gdy nic nie przesłano
            app.MapGet("/api/GenerationProduction/GetLastProductionDate", (string sourceEnergyGuid) =>
            {
                long last = File.ReadLines(productionsFile)
                    .Select(line => line.Split(';'))
                    .Where(f => f[0] == sourceEnergyGuid)
                    .Select(f => long.Parse(f[1]) * 100 + int.Parse(f[2]))
                    .DefaultIfEmpty()
                    .Max();

                return last == 0 ? "0" : last + "00";
            });

            app.MapPost("/api/GenerationProduction/Add", (Generation g) =>
            {
                File.AppendAllLines(productionsFile, g.Items.Select(i => g.SourceEnergyGuid + ";" + i.Day + ";" + i.Hour + ";" + i.Production));
                return Results.Ok();
            });
        }
    }
}
