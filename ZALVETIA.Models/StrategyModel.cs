/*
 * Groups a currency strategy's text fields, image string, update time and a list of three-string
 * tuples.
 */
using System;
using System.Collections.Generic;

namespace ZALVETIA.Models
{
    public class StrategyModel
    {
        public StrategyModel() 
        {
            // Starts empty so callers can Add at once; the public setter can still assign null.
            Items = new List<Tuple<string, string, string>>();
        }

        public string Currency { get; set; }

        public string Suggestion { get; set; }

        public string Interpretation { get; set; }

        public string Image { get; set; }

        public DateTime UpdateTime { get; set; }

        public IList<Tuple<string, string, string>> Items { get; set; }
    }
}
