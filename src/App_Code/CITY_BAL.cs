/*
 * Carries one city name for callers to pass to addcity.
 */
using System.Web;

public class CITY_BAL
{
    public CITY_BAL()
    {

    }
    public string citynm { get; set; }
}
