/*
 * Turns an archive reply into hourly energy totals by cutting the JSON text by hand instead of
 * deserializing it. The text between the Values key and the first closing brace is read line by
 * line. Each line holds a quoted seconds-of-day key and a reading, and the readings are summed
 * into one GodzinyEnergia per hour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;


namespace InwerterApp
{
    public class Parser
    {
        /// <summary>
        /// Parsowanie 15 minutowych i do stowrzenia listy godzinowej
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <param name="startGodzina"></param>
        /// <returns></returns>
        public List<GodzinyEnergia> ParseEnergy(string jsonString, int year, int month, int day, int startGodzina)
        {
            // pobranie danych na temat produkcji z inwertera

            List<GodzinyEnergia> generacja = new List<GodzinyEnergia>();
            jsonString = jsonString.Replace("\"inverter/1\"", "\"Inverter\"");
            jsonString = jsonString.Replace("\"EnergyReal_WAC_Sum_Produced\"", "\"EnergyReal\"");

            int startSubstring = jsonString.IndexOf("\"Values\"") + 27;
            jsonString = jsonString.Substring(startSubstring);

            int endSubstring = jsonString.IndexOf("}");
            jsonString = jsonString.Substring(0, endSubstring - 6);
            var jsonReader = new StringReader(jsonString);
            
            string line;

            GodzinyEnergia godzinaEnergia = new GodzinyEnergia();

            // Only a decimal point is accepted, with the en-US '.' as separator, so a minus sign
            // or a thousands separator makes decimal.Parse throw.
            NumberStyles styles = NumberStyles.AllowDecimalPoint;
            CultureInfo culture = new CultureInfo("en-US");

            while ((line = jsonReader.ReadLine()) != null)
            {
                int iEnd = line.IndexOf(",");
                if (iEnd > 0)
                    line = line.Substring(0, iEnd);

                string[] words = line.Split(':');
                int sekundy = int.Parse(words[0].Trim().Replace("\"", ""));
                int godzina = sekundy / 3600;
                string energiaString = words[1].Trim().Replace("\"", "");
                 
                // The reading is added before the hour check. With startGodzina 0 and readings at
                // 3600, 4500 and 7200 seconds: the 3600 reading goes into the starting bucket,
                // which is never added to the list, and then opens hour 1. The 4500 reading adds
                // to hour 1, and 7200 also adds to hour 1 before it opens hour 2. So a bucket
                // labelled h sums the readings after h*3600 up to and including (h+1)*3600.
                godzinaEnergia.Energia += decimal.Parse(energiaString, styles, culture);

                if (godzina > startGodzina)
                {
                    godzinaEnergia = new GodzinyEnergia();
                    generacja.Add(godzinaEnergia);
                    godzinaEnergia.Godzina = godzina;                    
                }

                startGodzina = godzina;
            }
            return generacja;
        }
    }
}
