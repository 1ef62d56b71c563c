/*
 * Declares one asynchronous call that yields the list of menu elements.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.Models;

namespace CyreTo.MobileApp.mEBOK.Data.Interfaces
{
	public interface IMenuRepository
	{
		Task<List<ElementMenu>> GetMenuElementsAsync();
	}
}
