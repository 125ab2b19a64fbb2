using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Xml;
using FacebookDiscovery.Json;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// One friend of the user. There is a single Contact per ID (see ContactHandler.Find).
    /// </summary>
    public class Contact : ContactBase
    {
        private readonly FacebookClient _client;
        private ContactStatus _status = ContactStatus.Offline;
        private ContactStatus _previousStatus = ContactStatus.Offline;
        private string _statusMessage = string.Empty;
        private FriendListItem _friendList;

        internal Contact(FacebookClient client, long id)
        {
            _client = client;
            ID = id;
        }

        /// <summary>
        /// The contact's chat presence.
        /// </summary>
        public ContactStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// The presence before the last change.
        /// </summary>
        public ContactStatus PreviousStatus
        {
            get { return _previousStatus; }
        }

        /// <summary>
        /// The contact's status text; never null.
        /// </summary>
        public string StatusMessage
        {
            get { return _statusMessage; }
            internal set { SetString(ref _statusMessage, value, "StatusMessage"); }
        }

        /// <summary>
        /// True when the contact belongs to one of the user's friend lists.
        /// </summary>
        public bool InFriendList
        {
            get { return _friendList != null; }
        }

        /// <summary>
        /// The friend list the contact belongs to, or null. PropertyChanged("FriendList") reports a change.
        /// </summary>
        internal FriendListItem FriendList
        {
            get { return _friendList; }
            set
            {
                if (_friendList == value)
                {
                    return;
                }
                _friendList = value;
                OnPropertyChanged("FriendList");
            }
        }

        /// <summary>
        /// Sets the presence; returns true (with PreviousStatus set and PropertyChanged raised) when it changed.
        /// </summary>
        internal bool SetStatus(ContactStatus status)
        {
            if (status == _status)
            {
                return false;
            }
            _previousStatus = _status;
            _status = status;
            OnPropertyChanged("Status");
            return true;
        }

        internal override void ApplyInfo(XmlElement user)
        {
            base.ApplyInfo(user);
            StatusMessage = NotificationItem.SafeElementString(user["status"], "message");
        }

        /// <summary>
        /// Takes name, first name, picture and status text from the buddy list's userInfos entry.
        /// </summary>
        internal void ApplyBuddyInfo(Dictionary<string, object> info)
        {
            if (info == null)
            {
                return;
            }
            Name = JsonParser.GetString(info, "name");
            FirstName = JsonParser.GetString(info, "firstName");
            PicSquare = JsonParser.GetString(info, "thumbSrc");
            StatusMessage = JsonParser.GetString(info, "status");
        }

        /// <summary>
        /// Moves the contact from one friend list to another. postToServer saves the move on the server in the background;
        /// updateLocal sets FriendList straight away.
        /// </summary>
        public void MoveGroup(FriendListItem from, FriendListItem to, bool postToServer, bool updateLocal)
        {
            if (to == null || to == from)
            {
                return;
            }
            if (updateLocal)
            {
                FriendList = to;
            }
            if (!postToServer)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (_client.SignedIn)
                    {
                        _client.Ajax("ajax/chat/friend_list_move.php", FacebookClient.Form("uid", ID, "from", from == null ? 0 : from.ID, "to", to.ID));
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Draws the presence dot: green online, blue idle, grey otherwise.
        /// </summary>
        public void DrawStatusIcon(Graphics g, int x, int y, int width, int height)
        {
            Color color;
            switch (_status)
            {
                case ContactStatus.Online:
                    color = Color.FromArgb(255, 132, 202, 90);
                    break;
                case ContactStatus.Idle:
                    color = Color.FromArgb(255, 134, 152, 187);
                    break;
                default:
                    color = Color.LightGray;
                    break;
            }
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillEllipse(brush, x, y, width, height);
            }
        }

        /// <summary>
        /// Reloads name, status message and picture from the server in the background; PropertyChanged reports changes.
        /// </summary>
        public void UpdateInformationAsync()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (!_client.SignedIn)
                    {
                        return;
                    }
                    XmlElement user = _client.Rest("users.getInfo", "uids", ID, "fields", User.InfoFields).DocumentElement["user"];
                    if (user != null)
                    {
                        ApplyInfo(user);
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
