// Part of the stand-in for the outside fax SDK (WF.SDK).
namespace WF.SDK.Models
{
    // The program only passes these along (lists it reads and writes back whole, null checks),
    // so they carry no members of their own here.

    /// <summary>
    /// A destination an inbound fax of a fax-to-email product is delivered to.
    /// </summary>
    public class FaxDest
    {
    }

    /// <summary>
    /// A receiver of a product's inbound faxes.
    /// </summary>
    public class FaxReceiver
    {
    }

    /// <summary>
    /// An address allowed to send faxes by email.
    /// </summary>
    public class AllowedSender
    {
    }
}
