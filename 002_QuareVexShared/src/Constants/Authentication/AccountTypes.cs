/*
 * Supplies dropdown entries whose Value and Name equal the AccountType claim values the
 * authorization policies check. Each read returns a new one-item list.
 */
using System.Collections.Generic;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Shared.Constants.Authentication
{
	public static class AccountTypes
	{
		public static IEnumerable<DropdownItem> TenantAdminList => new List<DropdownItem>()
		{
			new() { Value = "Company User", Name = "Company User" }
		};

		public static IEnumerable<DropdownItem> CustomerList => new List<DropdownItem>()
		{
			new() { Value = "Customer User", Name = "Customer User" }
		};

		public static IEnumerable<DropdownItem> SystemAdminList => new List<DropdownItem>()
		{
			new() { Value = "System Admin", Name = "System Admin" }
		};
	}
}
