/*
 * Caches the account's contact list, fetched once from ContactInterface with the AppAuth
 * credentials. It serves filtered views of that list and performs deletes and saves against it,
 * checking permissions through CurrentUser first. A successful delete or a save of a new contact
 * updates the cache in place. FlushCache drops the cache, so the next access fetches the list
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Models;
using WF.SDK.Common;
using WF.SDK.Mgt;

namespace SELVILOR.Printer
{
    public class ContactManager
    {
        /// <summary>
        /// Only the lazy load in Contacts takes this lock.
        /// </summary>
        private object syncRoot = new object();

        private List<Contact> _contacts = null;
        public List<Contact> Contacts
        {
            get
            {
                lock (syncRoot)
                {
                    if (_contacts == null)
                    {
                        // .Result blocks the calling thread until the remote fetch finishes.
                        _contacts = WF.SDK.Mgt.ContactInterface.GetContactList(
                            AppState.AppAuth.User,
                            AppState.AppAuth.Pass).Result;
                    }

                    return _contacts;
                }
            }
        }

        /// <summary>
        /// All, and any value not listed here, return the cached list itself, so changes made to it
        /// alter the cache. The other filters return new lists.
        /// </summary>
        public List<Contact> GetContactsBy(ContactFilter filter)
        {
            switch (filter)
            {
                case ContactFilter.All:
                    return Contacts;
                case ContactFilter.Global:
                    return Contacts.Where(i => i.Type == ContactVisibility.Global).ToList();
                case ContactFilter.Public:
                    return Contacts.Where(i => i.Type == ContactVisibility.Public).ToList();
                case ContactFilter.Private:
                    return Contacts.Where(i => i.Type == ContactVisibility.Private).ToList();
                default:
                    return Contacts;
            }
        }

        public bool DeleteContact(Contact c)
        {
            if (!AppState.AppAuth.CurrentUser.IsEditable(c))
            {
                return false;
            }

            bool ret = WF.SDK.Mgt.ContactInterface.DeleteContact(
                AppState.AppAuth.User, 
                AppState.AppAuth.Pass, 
                c).Result;

            if (ret)
            {
                try
                {
                    // Removes the contact by List equality. Exceptions are ignored, for example
                    // the NullReferenceException thrown when the cache has been flushed.
                    this._contacts.Remove(c);
                }
                catch { }
            }

            return ret;
        }

        public bool SaveContact(Contact c)
        {
            bool isNew = false;

            // A contact counts as new when no cached contact has the same Id. Reading Contacts
            // loads the cache first if it is empty.
            if (this.Contacts.FirstOrDefault(i => i.Id == c.Id) == null)
            {
                //NEW
                if (!AppState.AppAuth.CurrentUser.CanCreateContact())
                {
                    return false;
                }
                isNew = true;
            }

            // Edit permission is checked for new and existing contacts alike.
            if(!AppState.AppAuth.CurrentUser.IsEditable(c))
            {
                return false;
            }

            bool ret = WF.SDK.Mgt.ContactInterface.SaveContact(
                AppState.AppAuth.User,
                AppState.AppAuth.Pass,
                c,
                null).Result;

            if (ret && isNew)
            {
                try
                {
                    // Only new contacts are added to the cache; a saved existing contact does not
                    // replace its cached entry here.
                    this._contacts.Add(c);
                }
                catch { }
            }

            return ret;
        }

        public void FlushCache()
        {
            this._contacts = null;
        }
    }
}
