/*
 * A plain record pairing owner and contact ids with a display name and visibility; ToString
 * returns the name.
 */
using System;

namespace SELVILOR.Printer
{
    public class ContactOwner
    {
        public Guid OwnerId;
        public Guid ContactId;
        public string Name;
        public WF.SDK.Models.ContactVisibility Type;
        public override string ToString()
        {
            return Name;
        }
    }
}
