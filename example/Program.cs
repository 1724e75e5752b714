/*
 * Walks one resident through the data layer in order. It adds a city and an area, then reads the
 * city id back for later records. It registers a user only when the username and email checks
 * return the requested values unchanged. It then tries two logins and files a connection request.
 * Finally it reads that request's status back. One order number from orderno ties together the
 * connection record, the waiting-document entry and the status lookup.
 */
using System;
using System.Data;

// One resident's way through the site, as its pages call the data layer.
class Program
{
    static void Main()
    {
        var dal = new DAL();

        dal.addcity(new CITY_BAL { citynm = "Surat" });
        DataTable cities = dal.selectcity();
        // Takes the last row as the city just added, so this relies on selectcity returning rows
        // in insertion order; an empty table makes the index -1 and throws.
        DataRow city = cities.Rows[cities.Rows.Count - 1];
        // This id is reused below as reg_cityid and app_cid.
        int cityid = Convert.ToInt32(city["cityid"]);
        Console.WriteLine("city added: " + city["cityname"] + " (" + cityid + ")");
        dal.addarea(new AREA_BAL { pin = 395007, arnm = "Vesu" });
        Console.WriteLine("areas: " + dal.selectarea().Rows.Count);

        string unm = dal.uniqueuser("ravi");
        string email = dal.uniquemail("ravi@example.com");
        Console.WriteLine("username: " + unm);
        Console.WriteLine("email: " + email);
        // Registration is skipped when either check returns anything other than the value passed
        // in.
        if (unm == "ravi" && email == "ravi@example.com")
        {
            dal.register(new REG_BAL
            {
                reg_fname = "Ravi", reg_lname = "Patel", reg_age = 34, reg_uname = unm, reg_pass = "secret",
                reg_email = email, reg_add = "12 Canal Road", reg_pin = 395007, reg_cityid = cityid,
                reg_cno = 9876543210, reg_date = DateTime.Now.ToShortDateString()
            });
            Console.WriteLine("registered ravi");
        }

        Console.WriteLine("login: " + dal.login("ravi", "secret"));
        Console.WriteLine("login with a wrong password: " + dal.login("ravi", "guess"));

        // The same ono must go to connection, insertdoc4waiting and getstatus, or the status query
        // finds no matching request.
        string ono = dal.orderno("CON");
        string date = DateTime.Now.ToShortDateString();
        dal.connection(new CON_BAL
        {
            con_regunm = "ravi", con_type = "Water", con_purpose = "Domestic", con_add = "12 Canal Road",
            con_pin = 395007, con_area = "Vesu", con_home = 2612345678, con_mobile = 9876543210, con_flore = "2",
            con_area_sq = "90", con_poi = "Passport", con_por = "Electricity bill", con_date = date, con_ono = ono,
            con_status = "Pending", app_add = "12 Canal Road", app_cid = cityid, app_email = "ravi@example.com",
            app_home = 2612345678, app_mobile = 9876543210
        });
        dal.insertdoc4waiting("ravi", "Connection", "Water", ono, "Pending", date);
        Console.WriteLine("connection requested: " + ono);

        foreach (DataRow row in dal.getstatus("Connection", ono, "ravi").Rows)
        {
            Console.WriteLine("status: " + row["con_regunm"] + ", " + row["con_date"] + ", " + row["con_status"]);
        }
    }
}
