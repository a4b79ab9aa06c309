/*
 * Sends daily inverter production to a remote API and resumes where the API says the last upload
 * ended. Main asks the API for the last sent date and hour. For each day from that date to today,
 * it fetches that day's archive from the inverter, has Parser group it into hourly totals, packs
 * the hours after the resume point into JSON and posts it. Endpoints and the token come from
 * environment variables with placeholder fallbacks, read once into static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;


namespace InwerterApp
{
    class Program
    {
        // get energy from Fronius Primo 5000 and send to the API
        static HttpClient client = new HttpClient();
      
        static string _apiToken = Environment.GetEnvironmentVariable("API_TOKEN") ?? "YOUR_API_TOKEN";
        static string sourceGuid = Environment.GetEnvironmentVariable("SOURCE_ENERGY_GUID") ?? "YOUR_SOURCE_ENERGY_GUID";
        static string inverterUrl = Environment.GetEnvironmentVariable("INVERTER_URL") ?? "http://192.168.1.180/solar_api/v1/";
        static string apiUrl = Environment.GetEnvironmentVariable("API_URL") ?? "https://energy-api.example/api/";
        
        public static void Main(string[] args)
        {
            // pobranie ostatniego przesłanego rekordu
            DateTime LastProductionDate = GetLastProductionDate();
            DateTime x = LastProductionDate;

            // przesyłanie danych od ostatniego rekordu do dnia obecnego
            do
            {
                Console.WriteLine(x);
                InsertInverterValues(x);
                // Later days restart at midnight, so only the first day keeps the resume hour.
                // Because this is a do-while, at least one day is sent even when the stored date
                // is after today.
                x = x.Date.AddDays(1);
            } while (x.Date <= DateTime.Today);
        }

        /// <summary>
        /// Pobranie ostatniej daty, którą przesyłano
        /// </summary>
        /// <returns></returns>
        private static DateTime GetLastProductionDate()
        {
            string baseUrl = apiUrl;
            string path = "GenerationProduction/GetLastProductionDate";

            path = path + "?sourceEnergyGuid=";
            path = path + sourceGuid;

            var restClientLastProductionDate = new RestClient();
            restClientLastProductionDate.BaseUrl = new Uri(baseUrl + path);

            var requestLastProductionDate = new RestRequest("", Method.GET);

            requestLastProductionDate.RequestFormat = DataFormat.Json;
            requestLastProductionDate.AddHeader("Token", _apiToken);

            IRestResponse response = restClientLastProductionDate.Execute(requestLastProductionDate);

            string lastProductionDate = response.Content;

            DateTime dt = new DateTime(2020, 7, 1, 0, 0, 0);

            // A reply of exactly "0" means nothing is stored yet, and the fixed default start at
            // midnight is kept.
            if (!lastProductionDate.Equals("0"))
            {
                int year = Convert.ToInt32(lastProductionDate.Substring(0, 4));
                int month = Convert.ToInt32(lastProductionDate.Substring(4, 2));
                int day = Convert.ToInt32(lastProductionDate.Substring(6, 2));
                // Reads yyyyMMdd, then takes the hour from position 8 and leaves off the last two
                // characters. For a 12-character reply ending in 1400, this is Substring(8, 2),
                // which gives hour 14.
                int hour = Convert.ToInt32(lastProductionDate.Substring(8, lastProductionDate.Length - 10));
                dt = new DateTime(year, month, day, hour, 0, 0);
            }

            return dt;
        }
        
        /// <summary>
        /// Przesłanie danych do API
        /// </summary>
        /// <param name="parJson"></param>
        /// <returns></returns>
        private static string SetEnergy(string parJson)
        {
            string baseUrl = apiUrl;

            var restClient = new RestClient();
            restClient.BaseUrl = new Uri(baseUrl + "GenerationProduction/Add");

            var request = new RestRequest("", Method.POST);

            request.RequestFormat = DataFormat.Json;
            // Both API calls send the token in a custom Token header.
            request.AddHeader("Token", _apiToken);
            request.AddJsonBody(parJson);

            IRestResponse response = restClient.Execute(request);

            // Returns the status code name, for example OK or BadRequest.
            return response.StatusCode.ToString();
        }

        /// <summary>
        /// Pobranie energii z inwertera
        /// </summary>
        /// <param name="dt"></param>
        private static void InsertInverterValues(DateTime dt)
        {
            // pobranie danych z istniejącego dnia
            int year = dt.Year;
            int month = dt.Month;
            int day = dt.Day;
            int startHour = dt.Hour;

            string baseUrl = inverterUrl;
            string path = "GetArchiveData.cgi";
            path = path + "?Scope=System";
            // Start and end are the same day, written day.month.year without zero padding, for
            // example 5.3.2021.
            path = path + "&StartDate=" + day + "." + month + "." + year;
            path = path + "&EndDate=" + day + "." + month + "." + year;
            path = path + "&Channel=EnergyReal_WAC_Sum_Produced";

            var restClient = new RestClient();
            restClient.BaseUrl = new Uri(baseUrl + path);

            var request = new RestRequest("", Method.GET);

            request.RequestFormat = DataFormat.Json;

            IRestResponse response = restClient.Execute(request);

            // If the inverter request fails, the day is skipped with nothing sent, and Main moves
            // on to the next day.
            if (response.IsSuccessful)
            {
                Parser myParser = new Parser();
                // Parsing always starts from hour 0. The resume hour is applied later in
                // prepareJson, which drops the hours up to and including it.
                List<GodzinyEnergia> generacja = myParser.ParseEnergy(response.Content, year, month, day, 0);
                string jsonToSend = prepareJson(year, month, day, startHour, generacja);
                SetEnergy(jsonToSend);
            }
        }

        /// <summary>
        /// nie używane, chyba, że wyjdzie problem z RestSharp
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static async Task<string> GetAnswerAsync(string path)
        {
            string body = null;
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                body = await response.Content.ReadAsStringAsync();
            }
            return body;
        }

        /// <summary>
        /// Zapakowanie danych w formacie JSON
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <param name="startHour"></param>
        /// <param name="energyList"></param>
        /// <returns></returns>
        private static string prepareJson(int year, int month, int day, int startHour, List<GodzinyEnergia> energyList)
        {
            GenerationClass g = new GenerationClass();

            g.SourceEnergyGuid = sourceGuid;

            int day4Jsonint = year * 10000 + month * 100 + day;
            DateTime dt2 = new DateTime(year, month, day);

            g.Items =  new List<GenerationItem>();

            foreach (GodzinyEnergia energyListItem in energyList)
            {
                // Hours up to and including the resume hour are skipped so they are not posted a
                // second time.
                if (energyListItem.Godzina <= startHour)
                    continue;

                GenerationItem item;

                // On today's date, the bucket for the current, still running hour ends the loop,
                // and any later buckets are dropped with it.
                if (DateTime.Now.Date.Equals(dt2) && DateTime.Now.Hour.Equals(energyListItem.Godzina))
                {
                    break;
                }

                // decimal.ToInt32 truncates toward zero, so 1234.9 becomes 1234, and it throws
                // OverflowException outside the int range.
                item = new GenerationItem { Day = day4Jsonint, Hour = energyListItem.Godzina, Production = decimal.ToInt32(energyListItem.Energia) };

                g.Items.Add(item);
            }

            return JsonConvert.SerializeObject(g);
        }
    }
}
