/*
 * CST looks up the Central Standard Time zone by id on every read.
 */
using System;

namespace QuareVex.Shared.Constants.Generic
{
	public static class TimeZones
	{
		public static TimeZoneInfo CST => TimeZoneInfo.FindSystemTimeZoneById(Names.CST);

		public static class Names
		{
			public const string CST = "Central Standard Time";
		}
	}
}
