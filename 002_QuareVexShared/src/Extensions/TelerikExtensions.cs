/*
 * Moves Telerik grid data between server and client in a TelerikDataEnvelope. On the server, a
 * DataSourceResult is packed either as groups or as a flat page of T, depending on whether the
 * request is grouped. On the client, the envelope is unpacked into GridReadEventArgs, and grouped
 * data is rebuilt by GroupDataHelpers. Both sides decide by the request's group count, so the
 * client request must be grouped the same way as the server request.
 */
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace QuareVex.Shared.Extensions
{
    public static class TelerikExtensions
    {
        /// <summary>
        /// Converts the data source result to a telerik server data result
        /// </summary>
        public static TelerikDataEnvelope<T> ToTelerikDataServerResult<T>(this DataSourceResult result, DataSourceRequest request)
        {
            TelerikDataEnvelope<T> telerikDataResult;

            // Has grouping
            if (request.Groups.Count > 0)
            {
                telerikDataResult = new TelerikDataEnvelope<T>
                {
                    GroupedData = result.Data.Cast<AggregateFunctionsGroup>().ToList(),
                    TotalItemCount = result.Total
                };
            }
            // Does not have grouping
            else
            {
                telerikDataResult = new TelerikDataEnvelope<T>
                {
                    CurrentPageData = result.Data.Cast<T>().ToList(),
                    TotalItemCount = result.Total
                };
            }
            return telerikDataResult;
        }

        public static TelerikDataEnvelope<T> ToTelerikDataClientResult<T>(this TelerikDataEnvelope<T> result, GridReadEventArgs args)
        {
            if (result != null)
            {
                // has grouping
                if (args.Request.Groups.Count > 0)
                {
                    // Grouped items arrive as JsonElements and are turned back into nested groups
                    // and T items before they reach the grid; a null envelope leaves args
                    // untouched.
                    var myGroups = GroupDataHelpers.DeserializeGroups<T>(result.GroupedData);
                    args.Data = myGroups.Cast<object>().ToList();
                }
                // does not have grouping
                else
                    args.Data = result.CurrentPageData.Cast<object>().ToList();

                args.Total = result.TotalItemCount;
            }

            return result;
        }

    }
}
