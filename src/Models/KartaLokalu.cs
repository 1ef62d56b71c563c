/*
 * Serializable premises card. WebViewProxyPage matches RAdresLok against the user's choice and
 * sends the matching RKodLokalu as the Id parameter.
 */
using System.Runtime.Serialization;

namespace CyreTo.MobileApp.mEBOK.Models
{
    [DataContract]
    public class KartaLokalu
    {
        [DataMember]
        public int RKodLokalu { get; set; }

        [DataMember]
        public string RIdLok { get; set; }

        [DataMember]
        public string SymbolBudynku { get; set; }

        [DataMember]
        public string RNazwaLok { get; set; }

        [DataMember]
        public string RAdresLok { get; set; }
    }
}
