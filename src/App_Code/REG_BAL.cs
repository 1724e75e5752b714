/*
 * Holds one user's registration fields, filled by callers and passed to DAL.register. reg_cityid
 * takes an id from the city table, and reg_date is a date string. The example leaves reg_id and
 * reg_img unset.
 */
using System.Web;

public class REG_BAL
{
    public REG_BAL()
    {

    }
    public int reg_id { get; set; }
    public string reg_fname { get; set; }
    public string reg_lname { get; set; }
    public int reg_age { get; set; }
    public string reg_uname { get; set; }
    public string reg_pass { get; set; }
    public string reg_email { get; set; }
    public string reg_add { get; set; }

    public long reg_pin { get; set; }

    public int reg_cityid { get; set; }

    public long reg_cno { get; set; }

    public string reg_date { get; set; }

    public string reg_img { get; set; }
}
