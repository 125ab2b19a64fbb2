using System.Collections.Generic;
using FacebookDiscovery.Json;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// The user's friend lists, loaded with the buddy list.
    /// </summary>
    public class FriendLists
    {
        private readonly FacebookClient _client;
        private volatile List<FriendListItem> _list = new List<FriendListItem>();

        internal FriendLists(FacebookClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The friend lists; never null. A list keeps its FriendListItem instance across reloads, and each change
        /// replaces the List, so a List once read never changes.
        /// </summary>
        public List<FriendListItem> List
        {
            get { return _list; }
        }

        /// <summary>
        /// Takes the friend lists from the buddy list's flData (per list ID: "n" name, "o" online, "m" member IDs)
        /// and returns the friend list of each member.
        /// </summary>
        internal Dictionary<long, FriendListItem> Update(Dictionary<string, object> flData)
        {
            Dictionary<long, FriendListItem> members = new Dictionary<long, FriendListItem>();
            if (flData == null)
            {
                return members;
            }
            List<FriendListItem> list = new List<FriendListItem>();
            foreach (KeyValuePair<string, object> entry in flData)
            {
                Dictionary<string, object> data = JsonParser.GetObject(entry.Value);
                long id = long.Parse(entry.Key);
                FriendListItem item = _list.Find(delegate(FriendListItem existing) { return existing.ID == id; });
                if (item == null)
                {
                    item = new FriendListItem(id, JsonParser.GetString(data, "n"), JsonParser.GetBool(data, "o"));
                }
                else
                {
                    item.Update(JsonParser.GetString(data, "n"), JsonParser.GetBool(data, "o"));
                }
                list.Add(item);
                foreach (object member in JsonParser.GetArray(data, "m"))
                {
                    members[long.Parse(member.ToString())] = item;
                }
            }
            _list = list;
            return members;
        }
    }
}
