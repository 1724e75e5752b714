/*
 * Adds nothing to REG_BAL and inherits every registration field unchanged.
 */
using System.Web;

public class EMP_REG_BAL : REG_BAL
{
    public EMP_REG_BAL()
    {

    }
}
