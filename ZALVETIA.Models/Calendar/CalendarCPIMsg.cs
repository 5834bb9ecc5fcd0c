/*
 * Describes one calendar release as a data contract for serialization; only DataMember properties
 * are exchanged, and the value fields stay strings so their text is kept exactly as received.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ZALVETIA.Models.Calendar
{
    [DataContract]
    public class CalendarCPIMsg
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public DateTime Time { get; set; }

        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public string CPIName { get; set; }

        [DataMember]
        public string Importance { get; set; }

        [DataMember]
        public string BeforeValue { get; set; }

        [DataMember]
        public string CalculatedValue { get; set; }

        [DataMember]
        public string PublishValue { get; set; }

        [DataMember]
        public string WaveValue { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// There is no initializer, so after deserializing data that lacks this member the list
        /// stays null; check it before iterating.
        /// </summary>
        [DataMember]
        public IList<CalendarChildCPIMsg> ChildCPIs { get; set; }
    }
}
