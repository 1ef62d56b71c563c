/*
 * Data contract for a message record, with nullable codes, counts and dates so that absent values
 * stay null.
 */
using System;
using System.Runtime.Serialization;

namespace CyreTo.MobileApp.mEBOK.Models
{
    [DataContract]
    public class Wiadomosc
    {
        [DataMember]        
        public string RUSERNAME { get; set; }        

        /// <summary>
        /// RKODODBIORCY is a plain int, so it reads as 0 when no value arrives.
        /// </summary>
        [DataMember]
        public int RKODODBIORCY { get; set; }

        [DataMember]
        public DateTime? RDATAPOTWODBIORU { get; set; }

        [DataMember]
        public int? RKODPRZESYLKI { get; set; }

        [DataMember]
        public DateTime? RDATAGODZINAPRZESLANIA { get; set; }

        [DataMember]
        public int? RKODSERII { get; set; }

        [DataMember]
        public int? RKODDOK_TEMAT { get; set; }

        [DataMember]
        public int? RKODDOK_TRESC { get; set; }

        [DataMember]
        public int? RILOSCZALACZNIKOW { get; set; }

        [DataMember]
        public string RWSK { get; set; }

        [DataMember]
        public string RZAWARTOSC_TEMAT { get; set; }

        [DataMember]
        public string RZAWARTOSC_TRESC { get; set; }

        /// <summary>
        /// Having no DataMember attribute, this member is left out of serialization: it is never
        /// sent, and it stays false after deserialization unless code sets it.
        /// </summary>
        public bool RCZYDLANIEZALOG { get; set; }
    }
}
