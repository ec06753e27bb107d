/*
 * Lists public claim type names, including the AccountType and Permission types the policies check
 * and the standard name-identifier URI, as one shared list instance.
 */
using System.Collections.Generic;

namespace QuareVex.Shared.Constants.Authentication
{
	public static class ClaimTypes
	{

		#region PUBLIC CLAIMS

		public static IEnumerable<string> List = new List<string>()
		{
			"AccountType",
			"ImpersonatedById",
			"ProfileImageUrl",
			"ProfileImageFileServiceId",
			"TenantId",
			"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier",
			"display_name",
			"Permission",
			"FullName",
        };

		#endregion
	}
}
