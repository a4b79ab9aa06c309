// Stand-iny do prób bez sprzętu i serwera: inwerter Fronius Primo 5000 (Inverter.cs) i API energii (EnergyApi.cs)
// na jednym adresie, np. dotnet run --project stubs -- --urls http://127.0.0.1:5080 --readings readings.csv --productions productions.csv
using InwerterApp.Stubs;
using Microsoft.AspNetCore.Builder;

var app = WebApplication.Create(args);
Inverter.Map(app, app.Configuration["readings"]);
EnergyApi.Map(app, app.Configuration["productions"]);
app.Run();
