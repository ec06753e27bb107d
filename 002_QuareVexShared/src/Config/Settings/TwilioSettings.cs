/*
 * Binds SMS account settings and derives two values each time they are read: a whitelist split on
 * commas, and the account picked out by name.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareVex.Shared.Config.Settings;

public class TwilioSettings
{
    public string AccountSID { get; set; }
    public string AuthToken { get; set; }
    public string Whitelist { get; set; }
    /// <summary>
    /// Splits on commas only, without trimming, so "a, b" yields "a" and " b"; a null Whitelist
    /// throws NullReferenceException.
    /// </summary>
    public List<string> WhitelistList { get { return Whitelist.Split(',').ToList(); } }
    public TwilioAccount[] Accounts { get; set; }

    /// <summary>
    /// Matches Name exactly and case-sensitively; with no match First throws
    /// InvalidOperationException, and with duplicates the earliest account wins.
    /// </summary>
    public TwilioAccount Verification { get {  return Accounts.Where(m => m.Name == AccountNames.Verification).First(); } }

    public class TwilioAccount
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string MessagingSID { get; set; }
    }

    public static class AccountNames
    {
        public const string Verification = "Verification";
    }
}
