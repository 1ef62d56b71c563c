/*
 * Data-contract model of a web page record; every one of its eleven properties is a DataMember, so
 * all of them take part in serialization.
 */
using System.Runtime.Serialization;

namespace CyreTo.MobileApp.mEBOK.Models
{
	[DataContract]
	public class Strona
	{
		[DataMember]
		public int RWebPageId { get; set; }

		[DataMember]
		public string RWebPageName { get; set; }

		[DataMember]
		public string RWebPageDescription { get; set; }
			
		[DataMember]
		public string RWebPageType { get; set; }
		
		[DataMember]
		public string RBaseUrl { get; set; }
		
		[DataMember]
		public string RActionName { get; set; }
		
		[DataMember]
		public string RUrl { get; set; }
		
		[DataMember]
		public int RKodDokumentuHtml { get; set; }
		
		[DataMember]
		public int RHtml { get; set; }
		
		/// <summary>
		/// This flag and RLoginRequired are strings rather than booleans, so their values are
		/// carried as text.
		/// </summary>
		[DataMember]
		public string RIsActive { get; set; }
		
		[DataMember]
		public string RLoginRequired { get; set; }
	}
}
