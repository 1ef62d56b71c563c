/*
 * Data contract for a user record in which every property is a DataMember, so all of them are
 * serialized and deserialized under their own names.
 */
using System;
using System.Runtime.Serialization;

namespace CyreTo.MobileApp.mEBOK.Models
{
    [DataContract]
    public class Uzytkownik
    {
        [DataMember]
        public int RUSERID { get; set; }

        [DataMember]
        public string RUSERNAME { get; set; }

        [DataMember]
        public string RFIRSTNAME { get; set; }

        [DataMember]
        public string RLASTNAME { get; set; }

        /// <summary>
        /// The dates are nullable, so an absent or null date stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? RCREATIONDATE { get; set; }

        [DataMember]
        public DateTime? RLASTLOGINDATE { get; set; }

        [DataMember]
        public DateTime? RLASTACTIVITYDATE { get; set; }

        [DataMember]
        public DateTime? RLASTPASSWORDCHANGEDDATE { get; set; }

        [DataMember]
        public DateTime? RLASTLOCKEDOUTDATE { get; set; }

        /// <summary>
        /// These members are typed as string, so the text sent for them is kept as it is and
        /// nothing here parses it.
        /// </summary>
        [DataMember]
        public string RISAPPROVED { get; set; }

        [DataMember]
        public string RISLOCKEDOUT { get; set; }

        [DataMember]
        public string RDESCRIPTION { get; set; }

        [DataMember]
        public string REMAIL { get; set; }

        [DataMember]
        public string RWEBUSER { get; set; }

        [DataMember]
        public string RWEBUSERTYPE { get; set; }

        [DataMember]
        public string RFORCEPASSWORDCHANGE { get; set; }
    }
}
