using System;
using System.ComponentModel;
using System.Threading;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// One of the user's friend lists; Online says whether the user is visible in chat to the list's members.
    /// </summary>
    public class FriendListItem : INotifyPropertyChanged
    {
        private readonly long _id;
        private string _name;
        private bool _online;

        /// <summary>
        /// Raised when Name or Online changes; may come from a background thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        internal FriendListItem(long id, string name, bool online)
        {
            _id = id;
            _name = name ?? string.Empty;
            _online = online;
        }

        /// <summary>
        /// The friend list's ID.
        /// </summary>
        internal long ID
        {
            get { return _id; }
        }

        /// <summary>
        /// The friend list's name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// True when the user is visible in chat to the list's members. Setting it changes only the local value;
        /// PostOnlineToServerAsync saves it.
        /// </summary>
        public bool Online
        {
            get { return _online; }
            set
            {
                if (_online == value)
                {
                    return;
                }
                _online = value;
                OnPropertyChanged("Online");
            }
        }

        /// <summary>
        /// Takes name and online flag from a buddy list reload.
        /// </summary>
        internal void Update(string name, bool online)
        {
            if (_name != name)
            {
                _name = name ?? string.Empty;
                OnPropertyChanged("Name");
            }
            Online = online;
        }

        /// <summary>
        /// Saves Online to the server in the background.
        /// </summary>
        public void PostOnlineToServerAsync(FacebookClient client)
        {
            bool online = _online;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (client != null && client.SignedIn)
                    {
                        client.Ajax("ajax/chat/friend_lists.php", FacebookClient.Form("flid", _id, "online", online ? "true" : "false"));
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
