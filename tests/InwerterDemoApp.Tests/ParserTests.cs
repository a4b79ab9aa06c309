using System.Linq;
using Xunit;

namespace InwerterApp.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ParseEnergy_SumujeOdczytyPoKoncuKazdejGodziny()
        {
            // odczyty 15 minutowe od północy, ułożone tak jak w odpowiedzi inwertera
            string[] odczyty = { "\"0\" : 100", "\"900\" : 200", "\"1800\" : 300", "\"2700\" : 400", "\"3600\" : 500",
                "\"4500\" : 12.5", "\"5400\" : 7.25", "\"6300\" : 1", "\"7200\" : 2",
                "\"8100\" : 30", "\"9000\" : 40" };
            string json = "{ \"Body\" : { \"Data\" : { \"inverter/1\" : { \"Data\" : { \"EnergyReal_WAC_Sum_Produced\" : { \"Unit\" : \"Wh\", \"Values\" : {\r\n"
                + string.Join(",\r\n", odczyty.Select(o => new string(' ', 24) + o)) + "\r\n    } } } } } } }";

            var generacja = new Parser().ParseEnergy(json, 2020, 7, 1, 0);

            // Hour 0 (readings at 900 to 3600 seconds, 1400 Wh) is not among the results.
            Assert.Equal(new[] { 1, 2 }, generacja.Select(g => g.Godzina));
            // Hour 1 sums the readings at 4500, 5400, 6300 and 7200 seconds: 12.5 + 7.25 + 1 + 2 =
            // 22.75, so decimal values must keep their fractions.
            Assert.Equal(22.75m, generacja[0].Energia);
            // Hour 2 has only the readings at 8100 and 9000 seconds: 30 + 40 = 70.
            Assert.Equal(70m, generacja[1].Energia);
        }
    }
}
