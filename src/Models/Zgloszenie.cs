/*
 * Data contract for a report record, where every property is a DataMember and so takes part in
 * serialization. Identifiers and texts are strings, the dates and the related codes are nullable,
 * and a byte array carries binary content.
 */
using System;
using System.Runtime.Serialization;

namespace CyreTo.MobileApp.mEBOK.Models
{
    [DataContract]
    public class Zgloszenie
    {
        [DataMember]
        public string RUSERNAME { get; set; }

        /// <summary>
        /// A non-nullable int, unlike RKODLOKALU and RKODFIRMY, so it reads as 0 when missing.
        /// </summary>
        [DataMember]
        public int RKODZDARZENIA { get; set; }

        [DataMember]
        public string RNUMERZDARZENIA { get; set; }

        [DataMember]
        public string RMODULDOCELOWY { get; set; }

        [DataMember]
        public string RNAZWAMODULUDOCELOWEGO { get; set; }

        [DataMember]
        public string RWSKWYKONANIA { get; set; }

        [DataMember]
        public DateTime? RDATAWYKONANIA { get; set; }

        /// <summary>
        /// Both dates are nullable, so a record can be held before either date is known.
        /// </summary>
        [DataMember]
        public DateTime? RDATAZDARZENIA { get; set; }

        [DataMember]
        public string RUWAGI { get; set; }

        [DataMember]
        public string RSYMBOLTYPUZDARZENIA { get; set; }

        [DataMember]
        public string RNAZWATYPUZDARZENIA { get; set; }

        [DataMember]
        public int? RKODLOKALU { get; set; }

        [DataMember]
        public int? RKODFIRMY { get; set; }

        [DataMember]
        public string RIDLOKATORA { get; set; }

        [DataMember]
        public string RADRESLOKALU { get; set; }

        [DataMember]
        public string RNAZWALOKATORA { get; set; }

        [DataMember]
        public string RSTATUSZDARZENIA { get; set; }

        [DataMember]
        public string RDANEKONTAKTOWE { get; set; }

        [DataMember]
        public string RLOKALIZACJA { get; set; }

        /// <summary>
        /// Raw bytes held as a byte array, which is null when no content was supplied.
        /// </summary>
        [DataMember]
        public byte[] RZDJECIE { get; set; }
    }
}
