/*
 * Data contract with five string members, each marked DataMember, so all take part in
 * data-contract serialization under their property names.
 */
using System.Runtime.Serialization;

namespace CyreTo.MobileApp.mEBOK.Models
{
    [DataContract]
    public class TypZgloszenia
    {
        [DataMember]
        public string RSymbolRodzaju { get; set; }

        [DataMember]
        public string RNazwaRodzaju { get; set; }

        [DataMember]
        public string RTyp { get; set; }

        [DataMember]
        public string RTypAkcji { get; set; }

        [DataMember]
        public string ROpis { get; set; }
    }
}
