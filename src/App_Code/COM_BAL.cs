/*
 * Holds one record's values as settable properties with no validation or logic, so callers fill
 * and read it field by field.
 */
using System.Web;

public class COM_BAL
{
    /// <summary>
    /// Until set, numeric properties read 0 and string properties read null.
    /// </summary>
    public COM_BAL()
    {

    }
    public int cmp_id { get; set; }
    public string cmp_regunm { get; set; }
    public string cmp_cat { get; set; }
    public string cmp_des { get; set; }
    public string cmp_add { get; set; }
    public string cmp_area { get; set; }

    /// <summary>
    /// Stored as a number, so leading zeros are not kept.
    /// </summary>
    public long cmp_pin { get; set; }

    public long cmp_home { get; set; }

    public long cmp_mobile { get; set; }

    /// <summary>
    /// Kept as text, so no date format is enforced here.
    /// </summary>
    public string cmp_date { get; set; }

    public string cmp_ono { get; set; }

    public string cmp_status { get; set; }

    public string app_add { get; set; }

    public long app_pin { get; set; }

    public long app_cid { get; set; }

    public string app_email { get; set; }

    public long app_home { get; set; }

    public long app_mobile { get; set; }


}
