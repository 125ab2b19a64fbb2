/*
 * Keeps an in-memory list of Facebook contacts per signed-in user and persists it as XML in a file
 * named after that user's ID. Load reads the file, but skips the read when the same client is
 * passed again. Save writes the whole container back. The merge methods fold fetched Contact lists
 * into the cache by ID and create entries for IDs not yet present. ContactCacheContainer is the
 * serialized root: it holds the item list and a flag telling whether the first full friends list
 * has been merged. ContactCacheItem holds the per-contact details and counters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using FacebookDiscovery.Facebook;

namespace FacebookDiscovery
{
    class ContactCache
    {
        #region Members
        private ContactCacheContainer _contactContainer = new ContactCacheContainer();
        #endregion

        #region Properties
        public ReadOnlyCollection<ContactCacheItem> ContactList
        {
            get
            {
                // Returns a read-only wrapper over the live list. Callers cannot add or remove
                // entries, but the items stay mutable and later additions show through the
                // wrapper.
                return _contactContainer.Contacts.AsReadOnly();
            }
        }
        public ContactCacheContainer ContactContainer
        {
            get
            {
                return _contactContainer;
            }
        }
        #endregion

        #region Methods
        private FacebookClient _client;

        public void Load(FacebookClient client)
        {
            // This is a reference comparison, so passing the same client again leaves the
            // in-memory cache untouched. Clear resets _client, which lets the next Load re-read
            // the file.
            if (_client == client)
                return;
            _client = client;

            StreamReader sr = null;
            try
            {
                // The path is Cache.Path, a backslash, the user ID and ".Contacts"; for example,
                // user ID 42 reads the file 42.Contacts inside Cache.Path.
                sr = new StreamReader(Cache.Path + "\\" + client.User.ID + ".Contacts");

                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ContactCacheContainer));
                ContactCacheContainer loaded = (ContactCacheContainer)serializer.Deserialize(sr);
                // A missing or unreadable file is swallowed by the empty catch and the current
                // container stays in use. Because _client was already set, a later Load with this
                // client will not retry.
                if (loaded != null)
                    _contactContainer = loaded;
            }
            catch { }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
        }
        public void Save(FacebookClient client)
        {
            StreamWriter writer = null;
            try
            {
                // Overwrites the same per-user file that Load reads. Write errors are swallowed,
                // so the caller gets no signal that a save failed.
                writer = new StreamWriter(Cache.Path + "\\" + client.User.ID + ".Contacts");

                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ContactCacheContainer));
                serializer.Serialize(writer, _contactContainer);
            }
            catch (Exception) { }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
        public void Clear()
        {
            _client = null;
            _contactContainer.Contacts.Clear();
            // A fresh container also resets IsFirstTimeList to true. Any ReadOnlyCollection handed
            // out earlier still wraps the old list, which is now empty.
            _contactContainer = new ContactCacheContainer();
        }

        internal void AddFirstTimeContacts(List<Contact> friends)
        {
            foreach (Contact contact in friends)
            {
                ContactCacheItem item = GetContactCacheItem(contact.ID);
                item.Name = contact.Name;
                item.PicSquare = contact.PicSquare;
            }
            // Marks the first full merge as done; the flag is saved along with the container.
            _contactContainer.IsFirstTimeList = false;
        }
        internal void UpdateContactInformation(List<Contact> list)
        {
            foreach (Contact contact in list)
            {
                ContactCacheItem item = GetContactCacheItem(contact.ID);
                if (item != null)
                {
                    item.Name = contact.Name;
                    // Only this merge path stamps LastSeen; the other two copy the name and
                    // picture but leave LastSeen unchanged.
                    item.LastSeen = DateTime.Now;
                    item.PicSquare = contact.PicSquare;
                }
            }
        }
        /// <summary>
        /// Searches linearly by ID. When nothing matches, a new item with only its ID set is
        /// appended and returned, so the result is never null and looking up an unknown ID grows
        /// the list.
        /// </summary>
        public ContactCacheItem GetContactCacheItem(long id)
        {
            foreach (ContactCacheItem item in _contactContainer.Contacts)
            {
                if (item.ID == id)
                    return item;
            }
            ContactCacheItem newItem = new ContactCacheItem(id);
            _contactContainer.Contacts.Add(newItem);

            return newItem;
        }
        internal void UpdateContacts(List<Contact> friends)
        {
            foreach (Contact contact in friends)
            {
                ContactCacheItem item = GetContactCacheItem(contact.ID);
                item.Name = contact.Name;
                item.PicSquare = contact.PicSquare;
            }
        }
        #endregion
    }

    [Serializable]
    public class ContactCacheContainer
    {
        public List<ContactCacheItem> Contacts = new List<ContactCacheItem>();
        /// <summary>
        /// Starts true for a new or freshly cleared cache, until AddFirstTimeContacts sets it to
        /// false.
        /// </summary>
        public bool IsFirstTimeList = true;
    }
    [Serializable]
    public class ContactCacheItem
    {
        public static readonly DateTime NeverSeen = new DateTime(1999, 01, 01);
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to rebuild items when Load runs.
        /// </summary>
        public ContactCacheItem()
        {
        }
        public ContactCacheItem(long id)
        {
            ID = id;
        }

        public long ID;
        public string Name;
        /// <summary>
        /// Holds the NeverSeen sentinel until UpdateContactInformation records the current time.
        /// </summary>
        public DateTime LastSeen = NeverSeen;
        public string PicSquare;
        public int MessagesSent;
        public int MessagesReceived;
        public bool HasDeleted;
        public bool NotifyDeleted;
        public bool IsNew;
        public bool NotifyNew;
    }
}
