/*
 * Holds the fields of one connection request, which callers fill and hand to DAL.connection. The
 * con_ fields describe the request. The app_ fields carry the applicant's contact details, with
 * app_cid taking a city id read from the city table. Phone numbers and PIN codes are long;
 * con_flore and con_area_sq are strings.
 */
using System.Web;

public class CON_BAL
{
    public CON_BAL()
    {

    }
    public string con_regunm { get; set; }
    public string con_type { get; set; }
    public string con_purpose { get; set; }
    public string con_add { get; set; }

    public long con_pin { get; set; }

    public string con_area { get; set; }

    public long con_home { get; set; }

    public long con_mobile { get; set; }

    public string con_flore { get; set; }

    public string con_area_sq { get; set; }

    public string con_poi { get; set; }

    public string con_por { get; set; }

    public string con_date { get; set; }

    public string con_ono { get; set; }

    public string con_status { get; set; }

    public string app_add { get; set; }

    public long app_cid { get; set; }

    public string app_email { get; set; }

    public long app_home { get; set; }

    public long app_mobile { get; set; }
}
