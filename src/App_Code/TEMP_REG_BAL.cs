/*
 * Adds nothing to REG_BAL and inherits every registration field unchanged.
 */
using System.Web;

public class TEMP_REG_BAL : REG_BAL
{
    public TEMP_REG_BAL()
    {

    }
}
