/*
 * Holds one sub-entry of a CalendarCPIMsg, with its own ID and the same name, importance and value
 * fields as strings; only the DataMember properties are serialized.
 */
using System.Runtime.Serialization;

namespace ZALVETIA.Models.Calendar
{
    [DataContract]
    public class CalendarChildCPIMsg
    {
        [DataMember]
        public int ID { get; set; }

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
    }
}
