/*
 * Holds an integer and three strings as settable properties, with no logic.
 */
using System.Data.SqlClient;

public class EMP_Fed_BAL
{
	public EMP_Fed_BAL() { }
    public int fid { get; set; }
    public string fnm { get; set; }
    public string femail { get; set; }
    public string fcmt { get; set; }
}
