/*
 * Holds the data shapes for the JSON this program reads and writes. The types nested in
 * FroniusJsonClass mirror a reply that is split into Head (status and timestamp) and Body (site
 * and inverter readings). GodzinyEnergia holds one hourly total built by Parser.ParseEnergy.
 * prepareJson turns those totals into GenerationItem entries inside a GenerationClass, which is
 * serialized and posted.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace InwerterApp
{
    class FroniusJsonClass
    {
        // dane pobrane ze strony

        public class RootObject
        {
            public Body Body { get; set; }
            public Head Head { get; set; }
        }

        public class Body
        {
            public Data Data { get; set; }
        }

        public class Data
        {
            public Inverters Inverters { get; set; }
            public Site Site { get; set; }
            public string Version { get; set; }
        }

        public class Inverters
        {
            public One One { get; set; }
        }

        public class One
        {
            public int DT { get; set; }
            public int E_Day { get; set; }
            public int E_Total { get; set; }
            public float E_Year { get; set; }
            public int P { get; set; }
        }

        public class Site
        {
            public int E_Day { get; set; }
            public int E_Total { get; set; }
            public float E_Year { get; set; }
            public string Meter_Location { get; set; }
            public string Mode { get; set; }
            /// <summary>
            /// Typed as object so that any JSON token, including null or a number with a fraction,
            /// can be bound without a conversion error.
            /// </summary>
            public object P_Akku { get; set; }
            public object P_Grid { get; set; }
            public object P_Load { get; set; }
            public int P_PV { get; set; }
            public object rel_Autonomy { get; set; }
            public object rel_SelfConsumption { get; set; }
        }

        public class Head
        {
            public Requestarguments RequestArguments { get; set; }
            public Status Status { get; set; }
            public DateTime Timestamp { get; set; }
        }

        public class Requestarguments
        {
        }

        public class Status
        {
            public int Code { get; set; }
            public string Reason { get; set; }
            public string UserMessage { get; set; }
        }


    }

    public class GenerationClass
    {
        // wynik parsowania do JSONa dla aplikacji

        public string SourceEnergyGuid { get; set; }

        public List<GenerationItem> Items { get; set; }
    }

    public class GenerationItem
    {
        /// <summary>
        /// The date as one integer, year*10000 + month*100 + day, so day 5 of month 3 of 2021
        /// becomes 20210305.
        /// </summary>
        public int Day { get; set; }

        public int Hour { get; set; }

        /// <summary>
        /// Whole units of the hourly total, because prepareJson truncates the decimal sum toward
        /// zero when it fills this.
        /// </summary>
        public int Production { get; set; }
    }

    public class GodzinyEnergia
    {
        /// <summary>
        /// The hour of the day, taken as seconds since midnight divided by 3600, so 4500 seconds
        /// gives hour 1.
        /// </summary>
        public int Godzina { get; set; }

        public decimal Energia { get; set; }
    }
}
