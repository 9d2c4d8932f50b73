/*
 * Two message-form button layouts, OK and YesNo, numbered 0 and 1.
 */
namespace LorriVia
{
    public enum MessageFormType
    {
        OK = 0,
        YesNo = 1
    }
}
