/*
 * Holds app-wide session state in one shared instance. The user name and phone number are stored
 * in Application.Current.Properties. The password and last login time are held only on the
 * instance. IsLogged compares the time since LastLoginDate with SessionExpirationInterval minutes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
	public class GlobalExtensions
	{
		/// <summary>
		/// Created eagerly; the private constructor below leaves this as the only instance.
		/// </summary>
		private static readonly GlobalExtensions instance = new GlobalExtensions();

		private GlobalExtensions(){}

		public bool Initialized { get; set; }
		public const string AppName = " Example Housing";

		public static GlobalExtensions Instance
		{
			get
			{
				return instance;
			}
		}

		public string UserName 
		{ 
			get
			{	
				// A stored null maps to an empty string, so this getter never returns null.
				if(Application.Current.Properties["UserName"] != null)
				{
					return Application.Current.Properties["UserName"].ToString();
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				Application.Current.Properties["UserName"] = value;
			}
		}

		// Kept in memory only, so the password never lands in the persisted properties.
		private string password;

		public string Password
		{
			get
			{
				if (password != null)
				{
					return password;
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				password = value;
			}
		}
		public string PhoneNumber 
		{ 
			get
			{
				// Same null-to-empty mapping as UserName, over its own property key.
				if(Application.Current.Properties["PhoneNumber"] != null)
				{
					return Application.Current.Properties["PhoneNumber"].ToString();
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				Application.Current.Properties["PhoneNumber"] = value;
			}
		}
		public bool IsLogged 
		{ 
			get
			{
				// If no login time has been recorded, the user counts as not logged in.
				if(!LastLoginDate.HasValue)
				{
					return false;
				}

				// Example: with an interval of 1, a login 30 seconds ago gives 0.5 < 1, so true;
				// at 60 seconds it gives 1 < 1, so false.
				return (DateTime.Now-LastLoginDate.Value).TotalMinutes < SessionExpirationInterval;
			}
		}
		public DateTime? LastLoginDate{get; set;}

		/// <summary>
		/// Session length in minutes, fixed at 1; IsLogged is the only code here that reads it.
		/// </summary>
		public int SessionExpirationInterval
		{
			get
			{
				return 1;
			}
		}

		public List<CyreTo.MobileApp.mEBOK.Models.Zgloszenie>NoweZgloszenia {get; set; }
		public List<CyreTo.MobileApp.mEBOK.Models.Wiadomosc>NoweWiadomosci {get; set; }
	}
}
