/*
 * Exercises the data-access class against a real database, one scenario per test: registration and
 * uniqueness checks, logins, cities and areas, connection and complaint requests with their
 * verification entries, status changes, admin and employee listings, profiles and passwords,
 * feedback, reports and employee timers. Helpers build unique usernames, six-digit pins and fresh
 * cities, so tests do not depend on each other's rows. Requests are always created through
 * Connection or Complaint, which pair the request row with a waiting verification row under the
 * same order number. Most checks filter a returned DataTable with Select and compare single cells.
 */
using System;
using System.Data;
using Xunit;

// Each test makes its own names, e-mails, PIN codes and order numbers, against the database of stubs/start.
public class DalTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own DAL.
    /// </summary>
    readonly DAL dal = new DAL();

    /// <summary>
    /// Appends the first 10 hex digits of a GUID, so Unique("res") yields "res" plus 10 characters,
    /// 13 in all; names and e-mails built from it do not clash across runs.
    /// </summary>
    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>
    /// The remainder lies in -899999..899999, Abs maps it to 0..899999, and adding 100000 gives a
    /// six-digit pin from 100000 to 999999.
    /// </summary>
    static long Pin() => 100000 + Math.Abs(Guid.NewGuid().GetHashCode() % 900000);

    /// <summary>
    /// Finds the new city by its unique name, so the filter matches exactly one row; the id cell is
    /// cast straight to int.
    /// </summary>
    int AddCity()
    {
        string name = Unique("City");
        dal.addcity(new CITY_BAL { citynm = name });
        return (int)dal.selectcity().Select("cityname='" + name + "'")[0]["cityid"];
    }

    /// <summary>
    /// Builds any REG_BAL subtype with password "pw1" and an e-mail derived from the username,
    /// which the login and uniqueness tests rely on.
    /// </summary>
    static T Person<T>(string unm) where T : REG_BAL, new() => new T
    {
        reg_fname = "Asha", reg_lname = "Mehta", reg_age = 30, reg_uname = unm, reg_pass = "pw1", reg_email = unm + "@example.com",
        reg_add = "4 Lake Road", reg_pin = 395007, reg_cityid = 1, reg_cno = 9876543210, reg_date = "10/12/2026"
    };

    string Connection(string unm, long pin, int cityid)
    {
        // The order number is taken first because both the request row and its waiting
        // verification row must carry it.
        string ono = dal.orderno("CON");
        dal.connection(new CON_BAL
        {
            con_regunm = unm, con_type = "Water", con_purpose = "Domestic", con_add = "4 Lake Road", con_pin = pin, con_area = "Vesu",
            con_home = 2612345678, con_mobile = 9876543210, con_flore = "1", con_area_sq = "80", con_poi = "Passport", con_por = "Bill",
            con_date = "10/12/2026", con_ono = ono, con_status = "Pending", app_add = "4 Lake Road", app_cid = cityid,
            app_email = unm + "@example.com", app_home = 2612345678, app_mobile = 9876543210
        });
        // Without this row, adverifystatus would not list the request and the status and
        // verification tests would find nothing.
        dal.insertdoc4waiting(unm, "Connection", "Water", ono, "Pending", "10/12/2026");
        return ono;
    }

    string Complaint(string unm, long pin, int cityid)
    {
        // Same pairing as Connection, with the "CMP" prefix and a waiting row of service
        // "Complaint".
        string ono = dal.orderno("CMP");
        dal.complaint(new COM_BAL
        {
            cmp_regunm = unm, cmp_cat = "Leakage", cmp_des = "Pipe leaks", cmp_add = "4 Lake Road", cmp_pin = pin, cmp_area = "Vesu",
            cmp_home = 2612345678, cmp_mobile = 9876543210, cmp_date = "10/12/2026", cmp_ono = ono, cmp_status = "Pending",
            app_add = "4 Lake Road", app_cid = cityid, app_email = unm + "@example.com", app_home = 2612345678, app_mobile = 9876543210
        });
        dal.insertdoc4waiting(unm, "Complaint", "Leakage", ono, "Pending", "10/12/2026");
        return ono;
    }

    [Fact]
    public void ResidentRegistrationTakesTheNameAndEmail()
    {
        string unm = Unique("res");
        // Before registering, both checks echo the input back; afterwards they return the "Already
        // Exists" messages.
        Assert.Equal(unm, dal.uniqueuser(unm));
        Assert.Equal(unm + "@example.com", dal.uniquemail(unm + "@example.com"));
        dal.register(Person<REG_BAL>(unm));
        // Only shows the stored password differs from the plain text given.
        Assert.NotEqual("pw1", dal.userprofile(unm).Rows[0]["reg_pass"]);
        Assert.Equal("*Username Already Exists!!", dal.uniqueuser(unm));
        Assert.Equal("*Email Already Exists!!", dal.uniquemail(unm + "@example.com"));
    }

    [Fact]
    public void EmployeeRegistrationTakesTheNameAndEmail()
    {
        string unm = Unique("emp");
        // A temporary entry alone does not make the name or e-mail taken; only emp_register does.
        dal.tempemp(Person<TEMP_REG_BAL>(unm));
        Assert.Equal(unm, dal.uniqueemp(unm));
        Assert.Equal(unm + "@example.com", dal.uniqueempemail(unm + "@example.com"));
        dal.emp_register(Person<EMP_REG_BAL>(unm));
        Assert.NotEqual("pw1", dal.Ceprofile(unm).Rows[0]["reg_pass"]);
        Assert.Equal("*Username Already Exists!!", dal.uniqueemp(unm));
        Assert.Equal("*Email Already Exists!!", dal.uniqueempemail(unm + "@example.com"));
    }

    [Fact]
    public void AdminLogin()
    {
        // The messages are compared exactly, including the two spaces after "welcome" and the
        // trailing space on the admin and resident "INVALID PASSWORD ", which the employee message
        // lacks.
        Assert.Equal("welcome  admin", dal.adminlogin("admin", "admin"));
        Assert.Equal("INVALID PASSWORD ", dal.adminlogin("admin", "wrong"));
        Assert.Equal("INVALID USERNAME", dal.adminlogin(Unique("nobody"), "admin"));
    }

    [Fact]
    public void ResidentLogin()
    {
        string unm = Unique("res");
        dal.register(Person<REG_BAL>(unm));
        Assert.Equal("welcome  " + unm, dal.login(unm, "pw1"));
        Assert.Equal("INVALID PASSWORD ", dal.login(unm, "wrong"));
        Assert.Equal("Username does not exist ; Please Register", dal.login(Unique("nobody"), "pw1"));
    }

    [Fact]
    public void EmployeeLogin()
    {
        string unm = Unique("emp");
        dal.emp_register(Person<EMP_REG_BAL>(unm));
        Assert.Equal("welcome  " + unm, dal.emp_login(unm, "pw1"));
        Assert.Equal("INVALID PASSWORD", dal.emp_login(unm, "wrong"));
        Assert.Equal("INVALID USERNAME", dal.emp_login(Unique("nobody"), "pw1"));
    }

    [Fact]
    public void CitiesAreAddedRenamedAndDeleted()
    {
        int cityid = AddCity();
        // ddlcity and selectcity both list cities, and getuserct returns a city name by id.
        Assert.Single(dal.ddlcity().Select("cityid=" + cityid));
        string name = Unique("Renamed");
        dal.updtcity(name, cityid);
        Assert.Equal(name, dal.getuserct(cityid));
        dal.delcity(cityid);
        Assert.Empty(dal.selectcity().Select("cityid=" + cityid));
    }

    [Fact]
    public void AreasAreAddedRenamedAndDeleted()
    {
        long pin = Pin();
        // Areas are keyed by pin, so the random pin lets rename and delete reach only this row.
        dal.addarea(new AREA_BAL { pin = pin, arnm = "Vesu" });
        Assert.Equal("Vesu", dal.selectarea().Select("pin=" + pin)[0]["arnm"]);
        dal.updtarea(pin, "Adajan");
        Assert.Equal("Adajan", dal.ddlarea().Select("pin=" + pin)[0]["arnm"]);
        dal.delarea(pin);
        Assert.Empty(dal.ddlarea().Select("pin=" + pin));
    }

    [Fact]
    public void ConnectionRequestIsStoredAndReadBack()
    {
        string unm = Unique("res");
        int cityid = AddCity();
        string ono = Connection(unm, Pin(), cityid);
        // The three-letter prefix and four-digit year fill 7 of the 12 characters, leaving 5.
        Assert.StartsWith("CON" + DateTime.Now.Year, ono);
        Assert.Equal(12, ono.Length);
        Assert.Equal(ono, dal.getusercon(unm).Rows[0]["con_ono"]);
        DataRow row = dal.condetails(ono).Rows[0];
        Assert.Equal(dal.getuserct(cityid), row["cityname"]);
        // The L suffix matters: the cell comes back as a boxed long, and a boxed int would not
        // compare equal.
        Assert.Equal(9876543210L, row["con_mobile"]);
        Assert.Single(dal.adverifystatus().Select("ver_ono='" + ono + "' and ver_ser='Connection'"));
    }

    [Fact]
    public void ComplaintIsStoredAndReadBack()
    {
        string unm = Unique("res");
        int cityid = AddCity();
        string ono = Complaint(unm, Pin(), cityid);
        Assert.StartsWith("CMP" + DateTime.Now.Year, ono);
        Assert.Equal(ono, dal.getusercmp(unm).Rows[0]["cmp_ono"]);
        Assert.Equal("Pipe leaks", dal.cmpdetais(ono).Rows[0]["cmp_des"]);
        Assert.Single(dal.adverifystatus().Select("ver_ono='" + ono + "' and ver_ser='Complaint'"));
    }

    [Fact]
    public void StatusIsReadAndUpdatedWithItsVerification()
    {
        string unm = Unique("res");
        int cityid = AddCity();
        string con = Connection(unm, Pin(), cityid);
        string cmp = Complaint(unm, Pin(), cityid);
        // Updating a request status also updates the ver_status of its verification row, as the
        // last two checks show.
        dal.updatestatuscon(con, "Verified");
        dal.updatestatuscmp(cmp, "Rejected");
        Assert.Equal("Verified", dal.getstatus("Connection", con, unm).Rows[0]["con_status"]);
        Assert.Equal("Rejected", dal.getstatus("Complaint", cmp, unm).Rows[0]["cmp_status"]);
        // getstatus also filters by username, so another user gets no rows for the same order
        // number.
        Assert.Empty(dal.getstatus("Connection", con, Unique("other")).Rows);
        Assert.Equal("Verified", dal.adverifystatus().Select("ver_ono='" + con + "'")[0]["ver_status"]);
        Assert.Equal("Rejected", dal.adverifystatus().Select("ver_ono='" + cmp + "'")[0]["ver_status"]);
    }

    [Fact]
    public void VerificationIsTakenByAnEmployee()
    {
        string unm = Unique("res");
        string ono = Connection(unm, Pin(), AddCity());
        // "Not Applicable" is returned while no document is set on the verification.
        Assert.Equal("Not Applicable", dal.returndoc(ono));
        dal.verify("emp1", unm, "Connection", "Water", ono, "Pending", "deed.pdf");
        Assert.Equal("emp1", dal.adverifystatus().Select("ver_ono='" + ono + "'")[0]["emp_unm"]);
        dal.updtverify(ono, "Verified", "deed2.pdf");
        Assert.Equal("deed2.pdf", dal.returndoc(ono));
        // Checks for exactly one row with status 'Verified' in statusver.
        Assert.Single(dal.statusver().Select("status='Verified'"));
    }

    [Fact]
    public void AdminListsAndDeletes()
    {
        string res = Unique("res"), emp = Unique("emp"), emp2 = Unique("emp");
        dal.register(Person<REG_BAL>(res));
        dal.emp_register(Person<EMP_REG_BAL>(emp));
        dal.emp_register(Person<EMP_REG_BAL>(emp2));
        int cityid = AddCity();
        string con = Connection(res, Pin(), cityid), cmp = Complaint(res, Pin(), cityid);
        Assert.Single(dal.fillgdcon().Select("con_ono='" + con + "'"));
        Assert.Single(dal.fillgdcmp().Select("cmp_ono='" + cmp + "'"));
        dal.delgdcon(con);
        dal.delgdcmp(cmp);
        Assert.Empty(dal.fillgdcon().Select("con_ono='" + con + "'"));
        Assert.Empty(dal.fillgdcmp().Select("cmp_ono='" + cmp + "'"));

        dal.delresident((int)dal.fillgdcr().Select("reg_uname='" + res + "'")[0]["reg_id"]);
        dal.delemp((int)dal.fillgdce().Select("reg_uname='" + emp + "'")[0]["reg_id"]);
        // A blocked employee drops out of fillgdce just as a deleted one does.
        dal.blockemp(emp2);
        Assert.Empty(dal.fillgdcr().Select("reg_uname='" + res + "'"));
        Assert.Empty(dal.fillgdce().Select("reg_uname in ('" + emp + "','" + emp2 + "')"));
    }

    [Fact]
    public void EmployeeSeesTheWorkOfHisArea()
    {
        long pin = Pin();
        int cityid = AddCity();
        string con = Connection(Unique("res"), pin, cityid), cmp = Complaint(Unique("res"), pin, cityid);
        // A third request under another pin checks that the employee lists filter by pin, so cecon
        // returns a single row.
        Connection(Unique("res"), Pin(), cityid);
        Assert.Equal(con, dal.fillcegdcon(pin).Rows[0]["con_ono"]);
        Assert.Equal(cmp, dal.fillcegdcmp(pin).Rows[0]["cmp_ono"]);
        Assert.Single(dal.cecon(pin).Rows);
        Assert.Equal(dal.getuserct(cityid), dal.cecmp(pin).Rows[0]["cityname"]);
    }

    [Fact]
    public void ResidentProfileAndPassword()
    {
        string unm = Unique("res");
        dal.register(Person<REG_BAL>(unm));
        REG_BAL b = Person<REG_BAL>(unm);
        // The update needs the stored reg_id; the other fields come from a fresh Person with the
        // same values.
        b.reg_id = (int)dal.userprofile(unm).Rows[0]["reg_id"];
        b.reg_add = "9 Hill Street";
        dal.updtuserprofile(b);
        Assert.Equal("9 Hill Street", dal.userprofile(unm).Rows[0]["reg_add"]);
        dal.savepropic(b.reg_id, "me.png");
        Assert.Equal("me.png", dal.userprofile(unm).Rows[0]["reg_img"]);
        Assert.Equal("INCORRECT PASSWORD ; PLEASE TRY AGAIN", dal.cmppass(unm, "wrong"));
        Assert.Equal("PASSWORD MATCHED", dal.cmppass(unm, "pw1"));
        Assert.Equal("PASSWORD CHANGED", dal.svpass(unm, "pw2"));
        Assert.NotEqual("pw2", dal.userprofile(unm).Rows[0]["reg_pass"]);
        Assert.Equal("welcome  " + unm, dal.login(unm, "pw2"));
    }

    [Fact]
    public void EmployeeProfileAndPassword()
    {
        string unm = Unique("emp");
        dal.emp_register(Person<EMP_REG_BAL>(unm));
        EMP_REG_BAL b = Person<EMP_REG_BAL>(unm);
        b.reg_id = (int)dal.Ceprofile(unm).Rows[0]["reg_id"];
        b.reg_pin = 395009;
        dal.updtceprofie(b);
        Assert.Equal(395009L, dal.Ceprofile(unm).Rows[0]["reg_pin"]);
        dal.savepropicemp(b.reg_id, "a.png");
        Assert.Equal("a.png", dal.Ceprofile(unm).Rows[0]["reg_img"]);
        // Both picture methods write reg_img, so the later call wins.
        dal.savecepropic(b.reg_id, "b.png");
        Assert.Equal("b.png", dal.Ceprofile(unm).Rows[0]["reg_img"]);
        Assert.Equal("INCORRECT PASSWORD ; PLEASE TRY AGAIN", dal.cecmppass(unm, "wrong"));
        Assert.Equal("PASSWORD MATCHED", dal.cecmppass(unm, "pw1"));
        Assert.Equal("PASSWORD CHANGED", dal.cesvpass(unm, "pw2"));
        Assert.NotEqual("pw2", dal.Ceprofile(unm).Rows[0]["reg_pass"]);
        Assert.Equal("welcome  " + unm, dal.emp_login(unm, "pw2"));
    }

    [Fact]
    public void FeedbackIsStored()
    {
        dal.feedback(new Fed_BAL { fnm = "Asha", femail = "asha@example.com", fcmt = "Quick service" });
        // No assertions: the test passes if neither insert throws.
        dal.empfeedback(new EMP_Fed_BAL { fnm = "Ravi", femail = "ravi@example.com", fcmt = "Need more staff" });
    }

    [Fact]
    public void ForgottenPasswordIsReplacedByANewOne()
    {
        string res = Unique("res"), emp = Unique("emp");
        dal.register(Person<REG_BAL>(res));
        dal.emp_register(Person<EMP_REG_BAL>(emp));
        // Both return the newly set password, which then logs in while "pw1" no longer does; an
        // unknown e-mail returns "No Match Found.!!".
        string pass = dal.forgetpass(res + "@example.com"), emppass = dal.empforgetpass(emp + "@example.com");
        Assert.NotEqual("pw1", pass);
        Assert.Equal("welcome  " + res, dal.login(res, pass));
        Assert.Equal("INVALID PASSWORD ", dal.login(res, "pw1"));
        Assert.NotEqual("pw1", emppass);
        Assert.Equal("welcome  " + emp, dal.emp_login(emp, emppass));
        Assert.Equal("No Match Found.!!", dal.forgetpass(Unique("x") + "@example.com"));
        Assert.Equal("No Match Found.!!", dal.empforgetpass(Unique("x") + "@example.com"));
    }

    [Fact]
    public void ReportDataJoinsTheCityName()
    {
        string unm = Unique("res");
        int cityid = AddCity();
        string con = Connection(unm, Pin(), cityid), cmp = Complaint(unm, Pin(), cityid);
        // The report methods return a DataSet whose table is named after the service, "Connection"
        // or "Complaint".
        DataTable report = dal.crystalData(con).Tables["Connection"];
        Assert.Equal(dal.getuserct(cityid), report.Rows[0]["cityname"]);
        Assert.Equal(dal.getuserct(cityid), dal.crystaldatacmp(cmp).Tables["Complaint"].Rows[0]["cityname"]);
    }

    [Fact]
    public void EmployeeTimerIsKept()
    {
        string emp = Unique("emp");
        dal.Timerdata(emp, "started", Unique("CON"), 60);
        Assert.Equal(60L, dal.gettimerdata().Select("emp_unm='" + emp + "'")[0]["last_timer"]);
        // The update is keyed by employee name and replaces both the info text and the timer
        // value.
        dal.updttimer(emp, "paused", 45);
        DataRow row = dal.gettimerdata().Select("emp_unm='" + emp + "'")[0];
        Assert.Equal("paused", row["tim_info"]);
        Assert.Equal(45L, row["last_timer"]);
    }
}
