using System.ComponentModel;
using System.Xml;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// What the user and a contact have in common: ID, names and picture, with change notification.
    /// </summary>
    public abstract class ContactBase : INotifyPropertyChanged
    {
        private long _id;
        private string _name = string.Empty;
        private string _firstName = string.Empty;
        private string _picSquare = string.Empty;

        /// <summary>
        /// Raised when a property changes; may come from a background thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The Facebook ID.
        /// </summary>
        public long ID
        {
            get { return _id; }
            internal set { _id = value; }
        }

        /// <summary>
        /// The full name; never null.
        /// </summary>
        public string Name
        {
            get { return _name; }
            internal set { SetString(ref _name, value, "Name"); }
        }

        /// <summary>
        /// The first name; never null.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            internal set { SetString(ref _firstName, value, "FirstName"); }
        }

        /// <summary>
        /// The URL of the small square profile picture.
        /// </summary>
        public string PicSquare
        {
            get { return _picSquare; }
            internal set { SetString(ref _picSquare, value, "PicSquare"); }
        }

        /// <summary>
        /// Takes name, first name and picture from a user element of a REST users.getInfo reply.
        /// </summary>
        internal virtual void ApplyInfo(XmlElement user)
        {
            Name = NotificationItem.SafeElementString(user, "name");
            FirstName = NotificationItem.SafeElementString(user, "first_name");
            PicSquare = NotificationItem.SafeElementString(user, "pic_square");
        }

        /// <summary>
        /// Sets a string field to value (null as empty) and raises PropertyChanged when it differs.
        /// </summary>
        internal void SetString(ref string field, string value, string propertyName)
        {
            value = value ?? string.Empty;
            if (field == value)
            {
                return;
            }
            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged for propertyName.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
