/*
 * Represents a fax recipient as a name and fax number, optionally tied to an SDK contact, with
 * list helpers that pull out just the numbers or just the names in the list's order.
 */
using System.Collections.Generic;
using System.Linq;

using WF.SDK.Common;

namespace SELVILOR.Printer
{
    public class Recipient
    {
        public string Name { get; set; } = "";
        public string Fax { get; set; } = "";
        public WF.SDK.Models.Contact Contact = null;
        public Recipient() { }
        /// <summary>
        /// Name and number are read from the contact once here; later changes to the contact do not
        /// reach Name or Fax.
        /// </summary>
        public Recipient(WF.SDK.Models.Contact c)
        {
            Name = c.FullName(false, true);
            Fax = c.FaxNumber;
            Contact = c;
        }
        public Recipient(string name, string fax)
        {
            Name = name;
            Fax = fax;
        }
        /// <summary>
        /// Formats as number then name, e.g. "123 (Sales)".
        /// </summary>
        public override string ToString() { return Fax + " (" + Name + ")"; }
    }//end-class Recipient


    /// <summary>
    /// Extension methods for lists of the Recipient class.
    /// </summary>
    public static class RecipientExtensions
    {
        /// <summary>
        /// Projects in list order, so item i of the result belongs to recipient i of the list.
        /// </summary>
        public static List<string> ToFaxNumberList(this List<Recipient> obj)
        {
            return obj.Select(i => i.Fax).ToList();
        }//end-method ToFaxNumberList

        public static List<string> ToNameList(this List<Recipient> obj)
        {
            return obj.Select(i => i.Name).ToList();
        }//end-method ToNameList
    }//end-class RecipientExtensions
}//end-namespace WF.Printer
