/*
 * Data holder carrying an integer fid and the strings fnm, femail and fcmt, with no logic or
 * checks of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public class Fed_BAL
{
   	public Fed_BAL()
		{
		}
    public int fid { get; set; }
    public string fnm { get; set; }
    public string femail { get; set; }
    public string fcmt { get; set; }
}
