/*
 * Serves a fixed two-item menu from memory: a MojeKonto element and a generic element titled Test.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.Data.Interfaces;
using CyreTo.MobileApp.mEBOK.Models;

namespace CyreTo.MobileApp.mEBOK.Data
{
	public class MockMenuRepository : IMenuRepository
	{
		/// <summary>
		/// A fresh list is built on each call, so callers may change it freely.
		/// </summary>
		public async Task<List<ElementMenu>> GetMenuElementsAsync()
		{
			return new List<ElementMenu>
			{
				new MojeKonto(),
				new GenericElementMenu
				{
					Title = "Test"
				}
			};
		}
	}
}
