/*
 * Declares the three WRITETYPE values, implicitly numbered 0 through 2.
 */
namespace CPS_NoneDisplay
{
    public enum WRITETYPE
    {
        WRITETYPE_NET,
        WRITETYPE_ANA,
        WRITETYPE_ALL
    }
}
