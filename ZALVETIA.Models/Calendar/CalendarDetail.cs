/*
 * Gives descriptive text for one calendar entry as a data contract; every field, including
 * NextPublishDate, is a plain string, so no date parsing or validation happens here.
 */
using System.Runtime.Serialization;

namespace ZALVETIA.Models.Calendar
{
    [DataContract]
    public class CalendarDetail
    {
        [DataMember]
        public string CPIName { get; set; }

        [DataMember]
        public string NextPublishDate { get; set; }

        [DataMember]
        public string Organization { get; set; }

        [DataMember]
        public string Frequency { get; set; }

        [DataMember]
        public string Influence { get; set; }

        [DataMember]
        public string Paraphrase { get; set; }

        [DataMember]
        public string WhyAttention { get; set; }
    }
}
