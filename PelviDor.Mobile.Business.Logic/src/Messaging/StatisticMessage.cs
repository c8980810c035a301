/*
 * Parse reads a pipe-separated description in the order date, description, order, value and writes
 * each part onto the given Statistic.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    public class StatisticMessage
    {
        private static StatisticMessage _instance;
        public static StatisticMessage Instance => _instance ?? (_instance = new StatisticMessage());

        private StatisticMessage()
        {
        }

        public void Parse(Statistic stat, string messageDescription) 
        {
            List<string> li = messageDescription.Split('|').ToList();
            // The date is parsed with the current culture, and its kind is then set to Utc without
            // shifting the clock value. A description with fewer than four fields throws at the
            // index.
            stat.Date = new DateTime(Convert.ToDateTime(li[0]).Ticks, DateTimeKind.Utc);
            stat.Description = li[1];
            stat.Order = Convert.ToInt32(li[2]);
            stat.Value = li[3];
        }
    }
}
