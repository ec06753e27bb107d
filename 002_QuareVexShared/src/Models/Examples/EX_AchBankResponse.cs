/*
 * Mirrors an ACH bank routing lookup response field for field, using lower_snake_case names that
 * match the response keys as written.
 */
namespace QuareVex.Shared.Models.Examples;

public class EX_AchBankResponse
{
    public string rn { get; set; }
    public string customer_name { get; set; }
    public string record_type_code { get; set; }
    public string institution_status_code { get; set; }
    public string data_view_code { get; set; }
    public string message { get; set; }
    public string change_date { get; set; }
    /// <summary>
    /// Holds the only numeric field; routing numbers, zip and telephone stay strings, so leading
    /// zeros are kept.
    /// </summary>
    public int code { get; set; }
    public string city { get; set; }
    public string address { get; set; }
    public string new_routing_number { get; set; }
    public string state { get; set; }
    public string routing_number { get; set; }
    public string office_code { get; set; }
    public string telephone { get; set; }
    public string zip { get; set; }
}
