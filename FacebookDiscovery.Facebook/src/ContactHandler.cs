using System;
using System.Collections.Generic;
using System.Xml;
using FacebookDiscovery.Json;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// The user's contacts: one shared Contact per ID, the buddy list and presence changes.
    /// </summary>
    public class ContactHandler
    {
        /// <summary>
        /// contact has its new Status and its PreviousStatus set.
        /// </summary>
        public delegate void StatusChangeEventHandler(Contact contact);
        /// <summary>
        /// friends holds every friend, offline ones included.
        /// </summary>
        public delegate void LoadAllFreindsIdsCompletedHandler(List<Contact> friends);

        private readonly FacebookClient _client;
        private readonly Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();
        private readonly object _sync = new object();
        private volatile List<Contact> _contactList = new List<Contact>();
        // The friend list of each member, from the last buddy list reload.
        private Dictionary<long, FriendListItem> _members = new Dictionary<long, FriendListItem>();

        /// <summary>
        /// Raised once per contact whose presence changed.
        /// </summary>
        public event StatusChangeEventHandler StatusChange;
        /// <summary>
        /// Raised with all friends after sign-in when AutoLoadAllFreindsIds is set.
        /// </summary>
        public event LoadAllFreindsIdsCompletedHandler LoadAllFreindsCompleted;
        /// <summary>
        /// Raised after each buddy list reload.
        /// </summary>
        public event ParameterlessEventHandler ListUpdated;

        internal ContactHandler(FacebookClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The contacts available in chat (online or idle). Each change replaces the list, so a list once read never changes.
        /// </summary>
        public List<Contact> ContactList
        {
            get { return _contactList; }
        }

        /// <summary>
        /// Returns the one Contact of id, creating it, in its friend list of the last reload, when it is not known yet. Never null.
        /// </summary>
        public Contact Find(long id)
        {
            lock (_contacts)
            {
                Contact contact;
                if (!_contacts.TryGetValue(id, out contact))
                {
                    contact = new Contact(_client, id);
                    FriendListItem friendList;
                    _members.TryGetValue(id, out friendList);
                    contact.FriendList = friendList;
                    _contacts.Add(id, contact);
                }
                return contact;
            }
        }

        /// <summary>
        /// Reloads the buddy list: who is available, their names and pictures, and the friend lists. Raises StatusChange
        /// for each contact whose presence changed, then ListUpdated.
        /// </summary>
        internal ReloadContactsReturn Reload()
        {
            JsonParser json = _client.Ajax("ajax/chat/buddy_list.php", FacebookClient.Form("user", _client.User.ID, "popped_out", "true", "force_render", "true", "buddy_list", "1", "notifications", "0"));
            if (json.HasErrors)
            {
                if (json.ErrorCode == (long)FacebookErrors.Maintenance)
                {
                    return ReloadContactsReturn.Maintenance;
                }
                throw new InvalidOperationException(json.ErrorMessage);
            }
            Dictionary<string, object> buddyList = JsonParser.GetJsonObject(JsonParser.GetJsonObject(json.Items, "payload"), "buddy_list");
            Dictionary<string, object> available = JsonParser.GetJsonObject(buddyList, "nowAvailableList") ?? new Dictionary<string, object>();
            Dictionary<string, object> userInfos = JsonParser.GetJsonObject(buddyList, "userInfos");
            Dictionary<long, FriendListItem> members = _client.FriendLists.Update(JsonParser.GetJsonObject(buddyList, "flData"));
            List<Contact> changed = new List<Contact>();
            lock (_sync)
            {
                List<Contact> list = new List<Contact>();
                foreach (KeyValuePair<string, object> entry in available)
                {
                    Contact contact = Find(long.Parse(entry.Key));
                    contact.ApplyBuddyInfo(JsonParser.GetJsonObject(userInfos, entry.Key));
                    if (contact.SetStatus(JsonParser.GetBool(JsonParser.GetObject(entry.Value), "i") ? ContactStatus.Idle : ContactStatus.Online))
                    {
                        changed.Add(contact);
                    }
                    list.Add(contact);
                }
                foreach (Contact contact in _contactList)
                {
                    if (!list.Contains(contact) && contact.SetStatus(ContactStatus.Offline))
                    {
                        changed.Add(contact);
                    }
                }
                _contactList = list;
                lock (_contacts)
                {
                    _members = members;
                    foreach (Contact contact in _contacts.Values)
                    {
                        FriendListItem friendList;
                        members.TryGetValue(contact.ID, out friendList);
                        contact.FriendList = friendList;
                    }
                }
            }
            RaiseStatusChanges(changed);
            ParameterlessEventHandler updated = ListUpdated;
            if (updated != null)
            {
                updated();
            }
            return ReloadContactsReturn.Ok;
        }

        /// <summary>
        /// Applies a presence overlay from the channel: for each contact ID, "a" is 0 when offline and 2 when available, "i" true when idle.
        /// </summary>
        internal void HandleOverlay(Dictionary<string, object> overlay)
        {
            if (overlay == null)
            {
                return;
            }
            List<Contact> changed = new List<Contact>();
            lock (_sync)
            {
                List<Contact> list = new List<Contact>(_contactList);
                foreach (KeyValuePair<string, object> entry in overlay)
                {
                    Dictionary<string, object> presence = JsonParser.GetObject(entry.Value);
                    Contact contact = Find(long.Parse(entry.Key));
                    ContactStatus status = JsonParser.GetLong(presence, "a") == 0 ? ContactStatus.Offline : JsonParser.GetBool(presence, "i") ? ContactStatus.Idle : ContactStatus.Online;
                    if (!contact.SetStatus(status))
                    {
                        continue;
                    }
                    changed.Add(contact);
                    list.Remove(contact);
                    if (status != ContactStatus.Offline)
                    {
                        list.Add(contact);
                    }
                }
                _contactList = list;
            }
            RaiseStatusChanges(changed);
        }

        private void RaiseStatusChanges(List<Contact> changed)
        {
            StatusChangeEventHandler handler = StatusChange;
            if (handler == null)
            {
                return;
            }
            foreach (Contact contact in changed)
            {
                handler(contact);
            }
        }

        /// <summary>
        /// Loads every friend with name and picture and raises LoadAllFreindsCompleted.
        /// </summary>
        internal void LoadAllFriends()
        {
            List<string> ids = new List<string>();
            foreach (XmlNode uid in _client.Rest("friends.get").DocumentElement.ChildNodes)
            {
                ids.Add(uid.InnerText);
            }
            List<Contact> friends = new List<Contact>();
            if (ids.Count > 0)
            {
                foreach (XmlNode user in _client.Rest("users.getInfo", "uids", string.Join(",", ids.ToArray()), "fields", User.InfoFields).DocumentElement.ChildNodes)
                {
                    XmlElement element = user as XmlElement;
                    if (element == null)
                    {
                        continue;
                    }
                    Contact contact = Find(NotificationItem.SafeElementLong(element, "uid"));
                    contact.ApplyInfo(element);
                    friends.Add(contact);
                }
            }
            LoadAllFreindsIdsCompletedHandler handler = LoadAllFreindsCompleted;
            if (handler != null)
            {
                handler(friends);
            }
        }
    }
}
