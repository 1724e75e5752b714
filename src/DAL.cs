/*
 * Reads and writes the SQL Server tables behind resident and employee accounts, admin login,
 * cities and areas, connection and complaint requests, their verification records, feedback and
 * employee timers. One DAL instance holds a single SqlConnection built from the "cnstr" connection
 * string, plus adapter, command and table fields that the methods overwrite on each call. Write
 * methods open the connection around their commands and close it afterwards, while read methods
 * leave opening and closing to SqlDataAdapter.Fill. Registration and Emp_Registration passwords
 * are hashed by hashpass on insert and change, and the login and password checks rehash the
 * entered text with the stored salt. An order number from orderno links a Connection or Complaint
 * row to its Verification row, and the status methods update both by that number.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Security.Cryptography;

public class DAL
{
    /// <summary>
    /// The one connection every method shares. Write methods call Open on it themselves, and Open
    /// throws on a connection that is already open, so each such call must find it closed.
    /// </summary>
    SqlConnection con;
    /// <summary>
    /// The adapter, command and table fields are replaced by each call. A DataTable already
    /// returned to a caller stays valid, but the dt field always points to the newest result.
    /// </summary>
    SqlDataAdapter da;
    SqlCommand cmd;
    DataTable dt;
	public DAL()
	{
		// ConnectionStrings["cnstr"] is null when the entry is missing, and ToString on it then
		// throws NullReferenceException, so the constructor fails at once without that config
		// entry.
		con = new SqlConnection(ConfigurationManager.ConnectionStrings["cnstr"].ToString());

	}
    // A password is stored as base64 of a random 16-byte salt followed by 20 bytes of PBKDF2-SHA256 of
    // the password with that salt. Given a stored one, its salt is used: an equal result means the same password.
    static string hashpass(string pass, string stored = null)
    {
        // With no stored value, a new 16-byte salt is drawn. Otherwise the first 16 decoded bytes
        // are reused as the salt. A stored value that is not valid base64 makes FromBase64String
        // throw FormatException.
        byte[] salt = stored == null ? randombytes(16) : Convert.FromBase64String(stored).Take(16).ToArray();
        // A null password is hashed as the empty string. The iteration count of 10000 and SHA-256
        // must stay the same as when the stored values were made, or no existing password will
        // match again.
        using (var kdf = new Rfc2898DeriveBytes(pass ?? "", salt, 10000, HashAlgorithmName.SHA256))
        {
            // 16 salt bytes plus 20 derived bytes make 36 bytes, which base64 encodes as exactly
            // 48 characters with no padding. The same password with the same salt therefore gives
            // an identical string.
            return Convert.ToBase64String(salt.Concat(kdf.GetBytes(20)).ToArray());
        }
    }
    /// <summary>
    /// Fills n bytes from the cryptographic generator. It is used both for salts and for the 9-byte
    /// reset passwords.
    /// </summary>
    static byte[] randombytes(int n)
    {
        byte[] b = new byte[n];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(b);
        }
        return b;
    }
    public void register(REG_BAL b)
    {
        cmd = new SqlCommand("insert into Registration(reg_fname,reg_lname,reg_age,reg_uname,reg_pass,reg_email,reg_add,reg_pin,reg_cityid,reg_cno,reg_date) values(@fnm,@lnm,@age,@unm,@pass,@email,@add,@pin,@cid,@cno,@date)",con);
        cmd.Parameters.AddWithValue("@fnm", b.reg_fname);
        cmd.Parameters.AddWithValue("@lnm", b.reg_lname);
        cmd.Parameters.AddWithValue("@age", b.reg_age);
        cmd.Parameters.AddWithValue("@unm", b.reg_uname);
        cmd.Parameters.AddWithValue("@pass", hashpass(b.reg_pass));
        cmd.Parameters.AddWithValue("@email", b.reg_email);
        cmd.Parameters.AddWithValue("@add", b.reg_add);
        cmd.Parameters.AddWithValue("@pin", b.reg_pin);
        cmd.Parameters.AddWithValue("@cid", b.reg_cityid);
        cmd.Parameters.AddWithValue("@cno", b.reg_cno);
        cmd.Parameters.AddWithValue("@date", b.reg_date);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns the input username when no Registration row has it, and the error text otherwise, so
    /// callers tell the cases apart by comparing with the input. Example: unused "user1" returns
    /// "user1", and a taken one returns "*Username Already Exists!!".
    /// </summary>
    public string uniqueuser(string unm)
    {
        da = new SqlDataAdapter("select *from Registration where reg_uname=@unm", con);
        // A parameter whose value is null is sent as not supplied and the query fails, while ""
        // simply matches no row. With a null input, the method returns null when no row has an
        // empty username.
        da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s = "*Username Already Exists!!";
        if(dt.Rows.Count>0)
        {
            return s;
        }
        else
        {
            s = unm;
        }
        return s;
    }
    /// <summary>
    /// Same contract as uniqueuser but on reg_email: it returns the email when it is free, or
    /// "*Email Already Exists!!".
    /// </summary>
    public string uniquemail(string email)
    {
        da = new SqlDataAdapter("select *from Registration where reg_email=@email", con);
        da.SelectCommand.Parameters.AddWithValue("@email", email ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s = "*Email Already Exists!!";
        if (dt.Rows.Count > 0)
        {
            return s;
        }
        else
        {
            s = email;
        }
        return s;
    }
    /// <summary>
    /// Same check as uniqueuser but against Emp_Registration only, so one name can exist once in
    /// each table without being reported.
    /// </summary>
    public string uniqueemp(string unm)
    {
        da = new SqlDataAdapter("select *from Emp_Registration where reg_uname=@unm", con);
        da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s = "*Username Already Exists!!";
        if (dt.Rows.Count > 0)
        {
            return s;
        }
        else
        {
            s = unm;
        }
        return s;
    }
    /// <summary>
    /// Email counterpart of uniqueemp: it returns the email when no Emp_Registration row has it,
    /// and the error text otherwise.
    /// </summary>
    public string uniqueempemail(string email)
    {
        da = new SqlDataAdapter("select *from Emp_Registration where reg_email=@email", con);
        da.SelectCommand.Parameters.AddWithValue("@email", email ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s = "*Email Already Exists!!";
        if (dt.Rows.Count > 0)
        {
            return s;
        }
        else
        {
            s = email;
        }
        return s;
    }
    /// <summary>
    /// Mirror of register for Emp_Registration, with the same column list and the same password
    /// hashing, so emp_login can verify what this stores.
    /// </summary>
    public void emp_register(EMP_REG_BAL b)
    {
        cmd = new SqlCommand("insert into Emp_Registration(reg_fname,reg_lname,reg_age,reg_uname,reg_pass,reg_email,reg_add,reg_pin,reg_cityid,reg_cno,reg_date) values(@fnm,@lnm,@age,@unm,@pass,@email,@add,@pin,@cid,@cno,@date)",con);
        cmd.Parameters.AddWithValue("@fnm", b.reg_fname);
        cmd.Parameters.AddWithValue("@lnm", b.reg_lname);
        cmd.Parameters.AddWithValue("@age", b.reg_age);
        cmd.Parameters.AddWithValue("@unm", b.reg_uname);
        cmd.Parameters.AddWithValue("@pass", hashpass(b.reg_pass));
        cmd.Parameters.AddWithValue("@email", b.reg_email);
        cmd.Parameters.AddWithValue("@add", b.reg_add);
        cmd.Parameters.AddWithValue("@pin", b.reg_pin);
        cmd.Parameters.AddWithValue("@cid", b.reg_cityid);
        cmd.Parameters.AddWithValue("@cno", b.reg_cno);
        cmd.Parameters.AddWithValue("@date", b.reg_date);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Inserts one connection request with the applicant's contact fields. Status, verification,
    /// deletion and report lookups all find the row by con_ono, so that value links it to its
    /// Verification row.
    /// </summary>
    public void connection(CON_BAL cb)
    {
        cmd = new SqlCommand("insert into Connection (con_regunm,con_type,con_purpose,con_add,con_pin,con_area,con_home,con_mobile,con_flore,con_area_sq,con_poi,con_por,con_date,con_ono,con_status,app_add,app_cityid,app_email,app_home,app_mobile) values (@unm,@ctype,@cpur,@cadd,@cpin,@carea,@chome,@cmob,@cflore,@carea_sq,@cpoi,@cpor,@cdate,@cono,@cstatus,@aadd,@acid,@aemail,@ahome,@amob)",con);
        cmd.Parameters.AddWithValue("@unm", cb.con_regunm);
        cmd.Parameters.AddWithValue("@ctype", cb.con_type);
        cmd.Parameters.AddWithValue("@cpur", cb.con_purpose);
        cmd.Parameters.AddWithValue("@cadd", cb.con_add);
        cmd.Parameters.AddWithValue("@cpin", cb.con_pin);
        cmd.Parameters.AddWithValue("@carea", cb.con_area);
        cmd.Parameters.AddWithValue("@chome", cb.con_home);
        cmd.Parameters.AddWithValue("@cmob", cb.con_mobile);
        cmd.Parameters.AddWithValue("@cflore", cb.con_flore);
        cmd.Parameters.AddWithValue("@carea_sq", cb.con_area_sq);
        cmd.Parameters.AddWithValue("@cpoi", cb.con_poi);
        cmd.Parameters.AddWithValue("@cpor", cb.con_por);
        cmd.Parameters.AddWithValue("@cdate", cb.con_date);
        cmd.Parameters.AddWithValue("@cono", cb.con_ono);
        cmd.Parameters.AddWithValue("@cstatus", cb.con_status);
        cmd.Parameters.AddWithValue("@aadd", cb.app_add);
        cmd.Parameters.AddWithValue("@acid", cb.app_cid);
        cmd.Parameters.AddWithValue("@aemail", cb.app_email);
        cmd.Parameters.AddWithValue("@ahome", cb.app_home);
        cmd.Parameters.AddWithValue("@amob", cb.app_mobile);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Inserts one complaint with the same applicant fields as connection. cmp_ono plays the same
    /// linking role as con_ono for status, verification, deletion and report lookups.
    /// </summary>
    public void complaint(COM_BAL cm)
    {
        cmd = new SqlCommand("insert into Complaint(cmp_regunm,cmp_cat,cmp_des,cmp_add,cmp_pin,cmp_area,cmp_home,cmp_mobile,cmp_date,cmp_ono,cmp_status,app_add,app_cityid,app_email,app_home,app_mobile) values (@unm,@ccat,@cdes,@cadd,@cpin,@carea,@chome,@cmob,@cdate,@cono,@cstatus,@aadd,@acid,@aemail,@ahome,@amob)",con);
        cmd.Parameters.AddWithValue("@unm", cm.cmp_regunm);
        cmd.Parameters.AddWithValue("@ccat", cm.cmp_cat);
        cmd.Parameters.AddWithValue("@cdes", cm.cmp_des);
        cmd.Parameters.AddWithValue("@cadd", cm.cmp_add);
        cmd.Parameters.AddWithValue("@cpin", cm.cmp_pin);
        cmd.Parameters.AddWithValue("@carea", cm.cmp_area);
        cmd.Parameters.AddWithValue("@chome", cm.cmp_home);
        cmd.Parameters.AddWithValue("@cmob", cm.cmp_mobile);
        cmd.Parameters.AddWithValue("@cdate", cm.cmp_date);
        cmd.Parameters.AddWithValue("@cono", cm.cmp_ono);
        cmd.Parameters.AddWithValue("@cstatus", cm.cmp_status);
        cmd.Parameters.AddWithValue("@aadd", cm.app_add);
        cmd.Parameters.AddWithValue("@acid", cm.app_cid);
        cmd.Parameters.AddWithValue("@aemail", cm.app_email);
        cmd.Parameters.AddWithValue("@ahome", cm.app_home);
        cmd.Parameters.AddWithValue("@amob", cm.app_mobile);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Creates the Verification row for a new request before any employee takes it. emp_unm holds
    /// 'Employee pending' and ver_doc holds 'Not Applicable' until verify or updtverify overwrite
    /// them by ver_ono.
    /// </summary>
    public void insertdoc4waiting(string unm, string service, string type, string ono, string status, string startdate)
    {
        cmd = new SqlCommand("insert into Verification(emp_unm,app_unm,ver_ser,ver_type,ver_ono,ver_status,ver_doc,ver_startdate) values('Employee pending',@unm,@service,@type,@ono,@status,'Not Applicable',@startdate)",con);
        cmd.Parameters.AddWithValue("@unm", unm ?? "");
        cmd.Parameters.AddWithValue("@service", service ?? "");
        cmd.Parameters.AddWithValue("@type", type ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@startdate", startdate ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Looks up the admin by name and compares the entered password directly with the stored
    /// admin_pass text. On a match it returns "welcome  " plus the stored name. Callers match exact
    /// strings, including the two spaces after "welcome" and the trailing space in "INVALID
    /// PASSWORD ".
    /// </summary>
    public string adminlogin(string strunm, string strpass)
    {
        da = new SqlDataAdapter("select admin_unm,admin_pass from Admin where admin_unm=@unm", con);
        da.SelectCommand.Parameters.AddWithValue("@unm", strunm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        if (dt.Rows.Count > 0)
        {
            string pass = dt.Rows[0]["admin_pass"].ToString();
            if (strpass == pass)
            {
                s = "welcome  " + dt.Rows[0]["admin_unm"].ToString();
            }
            else
            {
                s = "INVALID PASSWORD ";
            }

        }
        else
        {
            s = "INVALID USERNAME";
        }
        return s;
    }
    /// <summary>
    /// Fetches the stored hash for the username and checks only the first row returned. It returns
    /// "welcome  " plus the name, "INVALID PASSWORD " or the register prompt.
    /// </summary>
    public string login(string strunm, string strpass)
    {
        da = new SqlDataAdapter("select reg_uname,reg_pass from Registration where reg_uname=@unm", con);
        da.SelectCommand.Parameters.AddWithValue("@unm", strunm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        if (dt.Rows.Count > 0)
        {
            string pass = dt.Rows[0]["reg_pass"].ToString();
            // Equality holds only when the entered password and the stored salt produce the same
            // 20 derived bytes. A null strpass is hashed as "" and so matches only an empty stored
            // password.
            if(hashpass(strpass, pass)==pass)
            {
                s = "welcome  " + dt.Rows[0]["reg_uname"].ToString();
            }
            else
            {
                s = "INVALID PASSWORD ";
            }
            
        }
        else
        {
            s = "Username does not exist ; Please Register";
        }
        return s;
    }
    /// <summary>
    /// Same flow as login but against Emp_Registration, and its failure texts differ: "INVALID
    /// PASSWORD" has no trailing space, and a missing user gives "INVALID USERNAME".
    /// </summary>
    public string emp_login(string strunm, string strpass)
    {
        da = new SqlDataAdapter("select reg_uname,reg_pass from Emp_Registration where reg_uname=@unm", con);
        da.SelectCommand.Parameters.AddWithValue("@unm", strunm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        if (dt.Rows.Count > 0)
        {
            string pass = dt.Rows[0]["reg_pass"].ToString();
            if (hashpass(strpass, pass) == pass)
            {
                s = "welcome  " + dt.Rows[0]["reg_uname"].ToString();
            }
            else
            {
                s = "INVALID PASSWORD";
            }
            
        }
        else
        {
            s = "INVALID USERNAME";
        }
        return s;
    }

    /// <summary>
    /// The insert lists no columns, so it succeeds only while City has exactly one column besides
    /// an identity cityid.
    /// </summary>
    public void addcity(CITY_BAL ctb)
    {
        cmd = new SqlCommand("insert into City values (@cnm)",con);
        cmd.Parameters.AddWithValue("@cnm", ctb.citynm);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns every City row; ddlcity runs the identical query.
    /// </summary>
    public DataTable selectcity()
    {
        da = new SqlDataAdapter("select *from City",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    
    /// <summary>
    /// Renames the city with the given id, and an id with no row updates nothing. The id is an int,
    /// so only digits enter the SQL text.
    /// </summary>
    public void updtcity(string s,int i)
    {
        cmd = new SqlCommand("update City set cityname=@cnm where cityid=" + i,con);
        cmd.Parameters.AddWithValue("@cnm", s ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Deletes by id. Connection and Complaint rows whose app_cityid pointed to this city then drop
    /// out of every inner-join query on City, such as getusercon, cecon and crystalData.
    /// </summary>
    public void delcity(int i)
    {
        cmd = new SqlCommand("delete from city where cityid=" + i,con);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// The values go in as pin then name with no column list, so Area's two insertable columns must
    /// be in that order.
    /// </summary>
    public void addarea(AREA_BAL arb)
    {
        cmd = new SqlCommand("insert into Area values (@pin,@anm)",con);
        cmd.Parameters.AddWithValue("@pin", arb.pin);
        cmd.Parameters.AddWithValue("@anm", arb.arnm);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Grouping on pin and arnm returns one row per distinct pair. With select *, SQL Server
    /// accepts this only while those are Area's only columns.
    /// </summary>
    public DataTable selectarea()
    {
        da = new SqlDataAdapter("select *from Area group by pin,arnm",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Sets arnm on every Area row having this pin, since the pin is the only key used. The pin is
    /// a long, so only digits are concatenated into the SQL.
    /// </summary>
    public void updtarea(long pin,string s)
    {
        cmd = new SqlCommand("update Area set pin =" + pin + ", arnm=@anm where pin=" + pin,con);
        cmd.Parameters.AddWithValue("@anm", s ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Removes every Area row with that pin, including all names recorded under it.
    /// </summary>
    public void delarea(long pin)
    {
        cmd = new SqlCommand("delete from Area where pin=" + pin,con);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Gives the same result as selectcity and returns the new table also stored in the dt field.
    /// </summary>
    public DataTable ddlcity()
    {
        da = new SqlDataAdapter("select *from City",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Unlike selectarea, this returns the raw Area rows, duplicate pin and name pairs included.
    /// </summary>
    public DataTable ddlarea()
    {
        da = new SqlDataAdapter("select *from Area", con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }

    
    /// <summary>
    /// Returns every resident row with all columns, the reg_pass hashes included.
    /// </summary>
    public DataTable fillgdcr()
    {
        da = new SqlDataAdapter("select *from Registration", con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns every employee row with all columns, the reg_pass hashes included.
    /// </summary>
    public DataTable fillgdce()
    {
        da = new SqlDataAdapter("select *from Emp_Registration", con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }

    /// <summary>
    /// Deletes one resident by reg_id; the integer goes straight into the SQL text.
    /// </summary>
    public void delresident(int i)
    {
        cmd = new SqlCommand("delete from Registration where reg_id=" + i, con);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Deletes one employee by reg_id, whereas blockemp deletes by username.
    /// </summary>
    public void delemp(int i)
    {
        cmd = new SqlCommand("delete from Emp_Registration where reg_id=" + i, con);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    
    /// <summary>
    /// Grouping by all ten selected columns collapses exact duplicate rows and leaves out the
    /// contact and proof columns. Status is the first grouping key, but with no ORDER BY the row
    /// order is not guaranteed.
    /// </summary>
    public DataTable fillgdcon()
    {
        da = new SqlDataAdapter("select con_regunm,con_type,con_purpose,con_pin,con_area,con_flore,con_area_sq,con_date,con_ono,con_status from Connection group by con_status,con_regunm,con_type,con_purpose,con_pin,con_area,con_flore,con_area_sq,con_date,con_ono",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Deletes every Connection row carrying the order number. The Verification row with the same
    /// number is not touched here.
    /// </summary>
    public void delgdcon(string ono)
    {
        cmd = new SqlCommand("delete from Connection where con_ono=@ono", con);
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
   
    /// <summary>
    /// Complaint counterpart of fillgdcon: grouping on all eight selected columns drops exact
    /// duplicates and omits the contact columns.
    /// </summary>
    public DataTable fillgdcmp()
    {
        da = new SqlDataAdapter("select cmp_regunm,cmp_cat,cmp_des,cmp_pin,cmp_area,cmp_date,cmp_ono,cmp_status from Complaint group by cmp_status,cmp_regunm,cmp_cat,cmp_des,cmp_pin,cmp_area,cmp_date,cmp_ono", con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Deletes every Complaint row with that order number, leaving any Verification row in place.
    /// </summary>
    public void delgdcmp(string ono)
    {
        cmd = new SqlCommand("delete from Complaint where cmp_ono=@ono", con);
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns every connection request for one area pin without a join; cecon returns the same
    /// requests joined with City.
    /// </summary>
    public DataTable fillcegdcon(long pin)
    {
        da = new SqlDataAdapter("select *from Connection where con_pin="+pin, con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns every complaint for one area pin without a join; cecmp adds the City join.
    /// </summary>
    public DataTable fillcegdcmp(long pin)
    {
        da = new SqlDataAdapter("select *from Complaint where cmp_pin="+pin,con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }


    /// <summary>
    /// Declares its own local dt, so unlike most readers this leaves the shared dt field as it was.
    /// </summary>
    public DataTable userprofile(string user)
    {
        da = new SqlDataAdapter("select *from Registration where reg_uname=@unm",con);
        da.SelectCommand.Parameters.AddWithValue("@unm", user ?? "");
        DataTable dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns the city name for an id. Such a city must exist, since Rows[0] on an empty table
    /// throws IndexOutOfRangeException.
    /// </summary>
    public string getuserct(int i)
    {
        da = new SqlDataAdapter("select *from City where cityid="+i,con);
        dt = new DataTable();
        da.Fill(dt);
        string s = dt.Rows[0]["cityname"].ToString();
        return s;
    }
    /// <summary>
    /// Rewrites every profile column except password and registration date for reg_id. reg_img is
    /// overwritten too, so the object must carry the current image value to keep it.
    /// </summary>
    public void updtuserprofile(REG_BAL b)
    {
        cmd = new SqlCommand("update Registration set reg_fname=@fnm,reg_lname=@lnm,reg_age=@age,reg_uname=@unm,reg_email=@email,reg_add=@add,reg_pin=@pin,reg_cityid=@cid,reg_cno=@cno,reg_img=@img where reg_id="+b.reg_id,con);
        cmd.Parameters.AddWithValue("@fnm", b.reg_fname);
        cmd.Parameters.AddWithValue("@lnm", b.reg_lname);
        cmd.Parameters.AddWithValue("@age", b.reg_age);
        cmd.Parameters.AddWithValue("@unm", b.reg_uname);
        cmd.Parameters.AddWithValue("@email", b.reg_email);
        cmd.Parameters.AddWithValue("@add", b.reg_add);
        cmd.Parameters.AddWithValue("@pin", b.reg_pin);
        cmd.Parameters.AddWithValue("@cid", b.reg_cityid);
        cmd.Parameters.AddWithValue("@cno", b.reg_cno);
        cmd.Parameters.AddWithValue("@img", b.reg_img);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Sets only reg_img for the resident id; a null name is stored as "".
    /// </summary>
    public void savepropic(int i,string s)
    {
        cmd = new SqlCommand("update Registration set reg_img=@img where reg_id="+i,con);
        cmd.Parameters.AddWithValue("@img", s ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Sets reg_img on an Emp_Registration row by id, exactly as savecepropic does.
    /// </summary>
    public void savepropicemp(int i, string s)
    {
        cmd = new SqlCommand("update Emp_Registration set reg_img=@img where reg_id=" + i, con);
        cmd.Parameters.AddWithValue("@img", s ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns a user's connection requests joined with City, so each row carries cityname for its
    /// app_cityid. Requests whose app_cityid has no City row are dropped by the inner join.
    /// </summary>
    public DataTable getusercon(string unm)
    {
        da = new SqlDataAdapter("select *from Connection inner join City on Connection.app_cityid=City.cityid where con_regunm=@unm",con);
        da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns a user's complaints with the same City join and the same dropping of rows without a
    /// matching city.
    /// </summary>
    public DataTable getusercmp(string unm)
    {
        da = new SqlDataAdapter("select *from Complaint inner join City on Complaint.app_cityid=City.cityid where cmp_regunm=@unm",con);
        da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }

    /// <summary>
    /// Checks the current password before a change. The username must exist, since Rows[0] throws
    /// on no rows, and the stored value must be in hashpass form.
    /// </summary>
    public string cmppass(string unm,string pass)
    {
        da = new SqlDataAdapter("select reg_pass from Registration where reg_uname=@unm",con);
        da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        string p = dt.Rows[0]["reg_pass"].ToString();
        if(hashpass(pass, p)==p)
        {
            s = "PASSWORD MATCHED";
        }
        else
        {
            s = "INCORRECT PASSWORD ; PLEASE TRY AGAIN";
        }
        return s;
    }
    /// <summary>
    /// Stores a fresh salted hash under the username, so setting the same password twice gives two
    /// different stored strings. forgetpass uses this to store reset passwords.
    /// </summary>
    public string svpass(string unm,string pass)
    {
        string s;
        cmd = new SqlCommand("update Registration set reg_pass=@pass where reg_uname=@unm",con);
        cmd.Parameters.AddWithValue("@pass", hashpass(pass));
        cmd.Parameters.AddWithValue("@unm", unm ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
        s = "PASSWORD CHANGED";
        return s;
    }


    /// <summary>
    /// Like userprofile, this uses a local dt and leaves the shared dt field unchanged.
    /// </summary>
    public DataTable Ceprofile(string user)
    {
        da = new SqlDataAdapter("select *from Emp_Registration where reg_uname=@unm", con);
        da.SelectCommand.Parameters.AddWithValue("@unm", user ?? "");
        DataTable dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Employee counterpart of updtuserprofile. It also overwrites reg_img and leaves reg_pass and
    /// reg_date alone.
    /// </summary>
    public void updtceprofie(EMP_REG_BAL b)
    {
        cmd = new SqlCommand("update Emp_Registration set reg_fname=@fnm,reg_lname=@lnm,reg_age=@age,reg_uname=@unm,reg_email=@email,reg_add=@add,reg_pin=@pin,reg_cityid=@cid,reg_cno=@cno,reg_img=@img where reg_id=" + b.reg_id, con);
        cmd.Parameters.AddWithValue("@fnm", b.reg_fname);
        cmd.Parameters.AddWithValue("@lnm", b.reg_lname);
        cmd.Parameters.AddWithValue("@age", b.reg_age);
        cmd.Parameters.AddWithValue("@unm", b.reg_uname);
        cmd.Parameters.AddWithValue("@email", b.reg_email);
        cmd.Parameters.AddWithValue("@add", b.reg_add);
        cmd.Parameters.AddWithValue("@pin", b.reg_pin);
        cmd.Parameters.AddWithValue("@cid", b.reg_cityid);
        cmd.Parameters.AddWithValue("@cno", b.reg_cno);
        cmd.Parameters.AddWithValue("@img", b.reg_img);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Employee counterpart of cmppass. The username must exist and the stored value must decode as
    /// base64.
    /// </summary>
    public string cecmppass(string unm, string pass)
    {
        da = new SqlDataAdapter("select reg_pass from Emp_Registration where reg_uname=@unm", con);
        da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        string p = dt.Rows[0]["reg_pass"].ToString();
        if (hashpass(pass, p) == p)
        {
            s = "PASSWORD MATCHED";
        }
        else
        {
            s = "INCORRECT PASSWORD ; PLEASE TRY AGAIN";
        }
        return s;
    }
    /// <summary>
    /// Employee counterpart of svpass, also called by empforgetpass with the generated password.
    /// </summary>
    public string cesvpass(string unm, string pass)
    {
        string s;
        cmd = new SqlCommand("update Emp_Registration set reg_pass=@pass where reg_uname=@unm", con);
        cmd.Parameters.AddWithValue("@pass", hashpass(pass));
        cmd.Parameters.AddWithValue("@unm", unm ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
        s = "PASSWORD CHANGED";
        return s;
    }
    /// <summary>
    /// Sets only reg_img for the employee id; a null name becomes "".
    /// </summary>
    public void savecepropic(int i, string s)
    {
        cmd = new SqlCommand("update Emp_Registration set reg_img=@img where reg_id=" + i, con);
        cmd.Parameters.AddWithValue("@img", s ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns the requests whose con_pin equals the given area pin, joined with City so the
    /// applicant city name comes along.
    /// </summary>
    public DataTable cecon(long pin)
    {
        da = new SqlDataAdapter("select *from Connection inner join City on Connection.app_cityid=City.cityid where con_pin=" + pin, con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns the complaints for one area pin, joined with City in the same way as cecon.
    /// </summary>
    public DataTable cecmp(long pin)
    {
        da = new SqlDataAdapter("select *from Complaint inner join City on Complaint.app_cityid=City.cityid where cmp_pin=" + pin, con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// The insert has no column list, so Feedback needs exactly three insertable columns in name,
    /// email, comment order.
    /// </summary>
    public void feedback(Fed_BAL f)
    {
        cmd = new SqlCommand("insert into Feedback values(@fnm,@femail,@fcmt)",con);
        cmd.Parameters.AddWithValue("@fnm", f.fnm);
        cmd.Parameters.AddWithValue("@femail", f.femail);
        cmd.Parameters.AddWithValue("@fcmt", f.fcmt);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Same three-value insert into Emp_Feedback, with the same column order requirement.
    /// </summary>
    public void empfeedback(EMP_Fed_BAL f)
    {
        cmd = new SqlCommand("insert into Emp_Feedback values(@fnm,@femail,@fcmt)", con);
        cmd.Parameters.AddWithValue("@fnm", f.fnm);
        cmd.Parameters.AddWithValue("@femail", f.femail);
        cmd.Parameters.AddWithValue("@fcmt", f.fcmt);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Builds an order number from a caller's prefix, the current four-digit year and five
    /// characters drawn from a 60-character set. Example: a three-letter prefix gives 3 + 4 + 5 =
    /// 12 characters. Each prefix and year allows 60^5 = 777,600,000 suffixes.
    /// </summary>
    public string orderno(string s1)
    {
        string chars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789";
        var stringChars = new char[5];
        var random = new Random();
        for (int i = 0; i < stringChars.Length; i++)
        {
            stringChars[i] = chars[random.Next(chars.Length)];
        }
        string s = DateTime.Now.Year.ToString();
        var i2 = new String(stringChars);
        var finalString = s1 + s + i2;
        return finalString;
    }

    /// <summary>
    /// Chooses the table by the exact text "Connection" or "Complaint". It returns a row only when
    /// both the order number and the username the request was filed under match, and only the
    /// registrant, date and status columns are read.
    /// </summary>
    public DataTable getstatus(string ser,string ono,string unm)
    {
        if(ser.ToString()=="Connection")
        {
            da = new SqlDataAdapter("select con_regunm,con_date,con_status from Connection where con_ono=@ono and con_regunm=@unm",con);
            da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
            da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        }
        else if(ser.ToString()=="Complaint")
        {
            da = new SqlDataAdapter("select cmp_regunm,cmp_date,cmp_status from Complaint where cmp_ono=@ono and cmp_regunm=@unm", con);
            da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
            da.SelectCommand.Parameters.AddWithValue("@unm", unm ?? "");
        }
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Writes the same status to the Connection row and then its Verification row. The second
    /// command runs on the already opened connection, so one Open and Close pair covers both.
    /// </summary>
    public void updatestatuscon(string ono,string status)
    {
        cmd = new SqlCommand("update Connection set con_status=@status where con_ono=@ono",con);
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        cmd = new SqlCommand("update Verification set ver_status=@status where ver_ono=@ono", con);
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Complaint counterpart of updatestatuscon, keeping cmp_status and ver_status equal for the
    /// order number.
    /// </summary>
    public void updatestatuscmp(string ono,string status)
    {
        cmd = new SqlCommand("update Complaint set cmp_status=@status where cmp_ono=@ono", con);
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        cmd = new SqlCommand("update Verification set ver_status=@status where ver_ono=@ono", con);
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Overwrites every Verification field except the start date for this order number. This
    /// replaces the 'Employee pending' and 'Not Applicable' values set by insertdoc4waiting.
    /// </summary>
    public void verify(string emp, string app, string ser_type, string type, string ono,string status,string doc)
    {
        cmd = new SqlCommand("update Verification set emp_unm=@emp,app_unm=@app,ver_ser=@ser,ver_type=@type,ver_status=@status,ver_doc=@doc where ver_ono=@ono", con);
        cmd.Parameters.AddWithValue("@emp", emp ?? "");
        cmd.Parameters.AddWithValue("@app", app ?? "");
        cmd.Parameters.AddWithValue("@ser", ser_type ?? "");
        cmd.Parameters.AddWithValue("@type", type ?? "");
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@doc", doc ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Changes only the status and document, keeping the employee, applicant, service and type
    /// already recorded.
    /// </summary>
    public void updtverify(string ono,string status,string doc)
    {
        cmd = new SqlCommand("update Verification set ver_status=@status,ver_doc=@doc where ver_ono=@ono", con);
        cmd.Parameters.AddWithValue("@status", status ?? "");
        cmd.Parameters.AddWithValue("@doc", doc ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns every Verification row.
    /// </summary>
    public DataTable adverifystatus()
    {
        da = new SqlDataAdapter("select *from Verification",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }

    /// <summary>
    /// Fills a DataSet table named "Connection" with one request's fields, with cityname in place
    /// of app_cityid through the join. Callers read it as ds.Tables["Connection"].
    /// </summary>
    public DataSet crystalData(string ono)
    {
        DataSet ds = new DataSet();
        da = new SqlDataAdapter("select Connection.con_regunm,Connection.con_type,Connection.con_purpose,Connection.con_add,Connection.con_pin,Connection.con_area,Connection.con_home,Connection.con_mobile,Connection.con_flore,Connection.con_area_sq,Connection.con_poi,Connection.con_por,Connection.con_date,Connection.con_ono,Connection.con_status,Connection.app_add,City.cityname,Connection.app_email,Connection.app_home,Connection.app_mobile from Connection inner join City on Connection.app_cityid=City.cityid where Connection.con_ono=@ono",con);
        da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
        da.Fill(ds, "Connection");
        return ds;
    }
    /// <summary>
    /// Same as crystalData for complaints; the table is named "Complaint".
    /// </summary>
    public DataSet crystaldatacmp(string ono)
    {
        DataSet ds = new DataSet();
        da = new SqlDataAdapter("select Complaint.cmp_regunm,Complaint.cmp_cat,Complaint.cmp_des,Complaint.cmp_add,Complaint.cmp_pin,Complaint.cmp_area,Complaint.cmp_home,Complaint.cmp_mobile,Complaint.cmp_date,Complaint.cmp_ono,Complaint.cmp_status,Complaint.app_add,City.cityname,Complaint.app_email,Complaint.app_home,Complaint.app_mobile from Complaint inner join City on Complaint.app_cityid=City.cityid Where Complaint.cmp_ono=@ono ", con);
        da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
        da.Fill(ds, "Complaint");
        return ds;
    }
    /// <summary>
    /// Returns every row of StatusVer.
    /// </summary>
    public DataTable statusver()
    {
        da = new SqlDataAdapter("select *from StatusVer",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns ver_doc of the first Verification row for the order number. Such a row must exist,
    /// or Rows[0] throws.
    /// </summary>
    public string returndoc(string ono)
    {
        da = new SqlDataAdapter("select ver_doc from Verification where ver_ono=@ono",con);
        da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s = dt.Rows[0]["ver_doc"].ToString();
        return s;
    }
    /// <summary>
    /// Returns all columns of the request with this order number, together with its City row.
    /// </summary>
    public DataTable condetails(string ono)
    {
        da = new SqlDataAdapter("select *from Connection inner join City on Connection.app_cityid=City.cityid where con_ono=@ono",con);
        da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns all columns of the complaint with this order number, together with its City row.
    /// </summary>
    public DataTable cmpdetais(string ono)
    {
        da = new SqlDataAdapter("select *from Complaint inner join City on Complaint.app_cityid=City.cityid where cmp_ono=@ono",con);
        da.SelectCommand.Parameters.AddWithValue("@ono", ono ?? "");
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns either "No Match Found.!!" or the new password, so the caller can tell them apart
    /// only by that message text.
    /// </summary>
    public string forgetpass(string email)
    {
        da = new SqlDataAdapter("select reg_uname from Registration where reg_email=@email",con);
        da.SelectCommand.Parameters.AddWithValue("@email", email ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        if(dt.Rows.Count == 0)
        {
            s = "No Match Found.!!";
            return s;
        }
        else
        {
            // A stored password is only its hash: the account gets a new random one, and that is returned.
            s = Convert.ToBase64String(randombytes(9));
            // svpass stores only a salted hash of this text, so the returned 12-character value is
            // the only copy; 9 bytes encode to 12 base64 characters with no padding. If several
            // residents share the email, only the first row's account is reset.
            svpass(dt.Rows[0]["reg_uname"].ToString(), s);
        }
        return s;
    }
    /// <summary>
    /// Same reset for Emp_Registration: it stores the hash through cesvpass and returns the plain
    /// new password.
    /// </summary>
    public string empforgetpass(string email)
    {
        da = new SqlDataAdapter("select reg_uname from Emp_Registration where reg_email=@email", con);
        da.SelectCommand.Parameters.AddWithValue("@email", email ?? "");
        dt = new DataTable();
        da.Fill(dt);
        string s;
        if(dt.Rows.Count == 0)
        {
            s = "No Match Found.!!";
            return s;
        }
        else
        {
            s = Convert.ToBase64String(randombytes(9));
            cesvpass(dt.Rows[0]["reg_uname"].ToString(), s);
        }
        return s;
    }
    /// <summary>
    /// Adds one Timer row of employee, info text, order number and timer value, in Timer's column
    /// order since no column list is given. The timer is placed into the SQL as a quoted literal
    /// rather than a parameter.
    /// </summary>
    public void Timerdata(string empunm,string timinfo,string ono,long timer)
    {
        cmd = new SqlCommand("insert into Timer values(@emp,@info,@ono,'"+timer+"')",con);
        cmd.Parameters.AddWithValue("@emp", empunm ?? "");
        cmd.Parameters.AddWithValue("@info", timinfo ?? "");
        cmd.Parameters.AddWithValue("@ono", ono ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
    /// <summary>
    /// Returns every Timer row.
    /// </summary>
    public DataTable gettimerdata()
    {
        da = new SqlDataAdapter("select * from Timer",con);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Inserts into Emp_Temp with the same columns as emp_register. reg_pass goes in as given
    /// rather than through hashpass.
    /// </summary>
    public void tempemp(TEMP_REG_BAL b)
    {
        cmd = new SqlCommand("insert into Emp_Temp(reg_fname,reg_lname,reg_age,reg_uname,reg_pass,reg_email,reg_add,reg_pin,reg_cityid,reg_cno,reg_date) values(@fnm,@lnm,@age,@unm,@pass,@email,@add,@pin,@cid,@cno,@date)", con);
        cmd.Parameters.AddWithValue("@fnm", b.reg_fname);
        cmd.Parameters.AddWithValue("@lnm", b.reg_lname);
        cmd.Parameters.AddWithValue("@age", b.reg_age);
        cmd.Parameters.AddWithValue("@unm", b.reg_uname);
        cmd.Parameters.AddWithValue("@pass", b.reg_pass);
        cmd.Parameters.AddWithValue("@email", b.reg_email);
        cmd.Parameters.AddWithValue("@add", b.reg_add);
        cmd.Parameters.AddWithValue("@pin", b.reg_pin);
        cmd.Parameters.AddWithValue("@cid", b.reg_cityid);
        cmd.Parameters.AddWithValue("@cno", b.reg_cno);
        cmd.Parameters.AddWithValue("@date", b.reg_date);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Deletes the employee account by username, after which emp_login for that name returns
    /// "INVALID USERNAME".
    /// </summary>
    public void blockemp(string username)
    {
        cmd = new SqlCommand("delete from Emp_Registration where reg_uname=@unm",con);
        cmd.Parameters.AddWithValue("@unm", username ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Sets Tim_info and Last_timer on every Timer row of the employee, whatever the order number.
    /// </summary>
    public void updttimer(string emp,string time,long timer)
    {
        cmd = new SqlCommand("update Timer set Tim_info=@info,Last_timer='"+timer+"' where Emp_unm=@emp",con);
        cmd.Parameters.AddWithValue("@info", time ?? "");
        cmd.Parameters.AddWithValue("@emp", emp ?? "");
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }
}
