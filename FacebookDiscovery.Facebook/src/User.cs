using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using FacebookDiscovery.Json;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// The signed-in user: own presence, session tokens, posts and profile picture.
    /// </summary>
    public class User : ContactBase
    {
        /// <summary>
        /// reason says why the upload failed.
        /// </summary>
        public delegate void ChangeProfilePictureFailedHandler(string reason);

        /// <summary>
        /// The fields asked of users.getInfo.
        /// </summary>
        internal const string InfoFields = "name,first_name,pic_square,pic_small,status";

        private readonly FacebookClient _client;
        private readonly string _email;
        private readonly string _password;
        private UserStatus _status = UserStatus.LoggedOut;
        private UserStatus _chatStatus = UserStatus.Online;
        private string _picSmall = string.Empty;

        /// <summary>
        /// Raised when a picture upload fails.
        /// </summary>
        public event ChangeProfilePictureFailedHandler ChangeProfilePictureFailed;
        /// <summary>
        /// Raised when a picture upload starts.
        /// </summary>
        public event ParameterlessEventHandler ChangeProfilePictureStarted;
        /// <summary>
        /// Raised when a picture upload succeeded, after PicSquare and PicSmall changed.
        /// </summary>
        public event ParameterlessEventHandler ChangeProfilePictureSucceeded;

        internal User(FacebookClient client, string email, string password)
        {
            _client = client;
            _email = email;
            _password = password;
        }

        /// <summary>
        /// The email the user signs in with; it names the cookie file.
        /// </summary>
        public string Email
        {
            get { return _email; }
        }

        /// <summary>
        /// The password; it also encrypts the stored cookies.
        /// </summary>
        internal string Password
        {
            get { return _password; }
        }

        /// <summary>
        /// The post_form_id form token.
        /// </summary>
        internal string PostFormId { get; set; }

        /// <summary>
        /// The fb_dtsg form token.
        /// </summary>
        internal string Dtsg { get; set; }

        /// <summary>
        /// The REST session secret.
        /// </summary>
        internal string Secret { get; set; }

        /// <summary>
        /// The REST session key.
        /// </summary>
        internal string SessionKey { get; set; }

        /// <summary>
        /// True when the session runs over https.
        /// </summary>
        public bool UsingHttps { get; internal set; }

        /// <summary>
        /// The URL of the small profile picture.
        /// </summary>
        public string PicSmall
        {
            get { return _picSmall; }
            internal set { SetString(ref _picSmall, value, "PicSmall"); }
        }

        /// <summary>
        /// The user's own presence and session state. Setting Online, Idle or Invisible while signed in sends it to the
        /// server; every change raises PropertyChanged("Status").
        /// </summary>
        public UserStatus Status
        {
            get { return _status; }
            set
            {
                if (value != UserStatus.Online && value != UserStatus.Idle && value != UserStatus.Invisible)
                {
                    SetStatus(value);
                    return;
                }
                _chatStatus = value;
                if (!_client.SignedIn)
                {
                    return;
                }
                SetStatus(value);
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        PostStatus();
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Sets Status without telling the server; raises PropertyChanged("Status") when it changed.
        /// </summary>
        internal void SetStatus(UserStatus status)
        {
            if (status == UserStatus.Online || status == UserStatus.Idle || status == UserStatus.Invisible)
            {
                _chatStatus = status;
            }
            if (_status == status)
            {
                return;
            }
            _status = status;
            OnPropertyChanged("Status");
        }

        /// <summary>
        /// Goes back to the chosen presence after the chat was down for maintenance.
        /// </summary>
        internal void RestoreStatus()
        {
            if (_status == UserStatus.Maintainence)
            {
                SetStatus(_chatStatus);
            }
        }

        /// <summary>
        /// Sends the chosen presence (online, idle or invisible) to the server.
        /// </summary>
        internal void PostStatus()
        {
            _client.Ajax("ajax/chat/settings.php", FacebookClient.Form("visibility", _chatStatus == UserStatus.Invisible ? "false" : "true", "idle", _chatStatus == UserStatus.Idle ? "true" : "false"));
        }

        /// <summary>
        /// Loads the user's name and pictures.
        /// </summary>
        internal void LoadInformation()
        {
            XmlElement user = _client.Rest("users.getInfo", "uids", ID, "fields", InfoFields).DocumentElement["user"];
            if (user != null)
            {
                ApplyInfo(user);
            }
        }

        internal override void ApplyInfo(XmlElement user)
        {
            base.ApplyInfo(user);
            PicSmall = NotificationItem.SafeElementString(user, "pic_small");
        }

        /// <summary>
        /// Uploads a jpg, jpeg, gif, bmp or png file as the new profile picture in the background. Raises
        /// ChangeProfilePictureStarted, then ChangeProfilePictureSucceeded or ChangeProfilePictureFailed.
        /// </summary>
        public void ChangeProfilePictureAsync(string fileName)
        {
            ThreadPool.QueueUserWorkItem(delegate { ChangeProfilePicture(fileName); });
        }

        private void ChangeProfilePicture(string fileName)
        {
            ParameterlessEventHandler started = ChangeProfilePictureStarted;
            if (started != null)
            {
                started();
            }
            string reason;
            try
            {
                reason = UploadPicture(fileName);
            }
            catch (Exception ex)
            {
                reason = ex.Message;
            }
            if (reason == null)
            {
                ParameterlessEventHandler succeeded = ChangeProfilePictureSucceeded;
                if (succeeded != null)
                {
                    succeeded();
                }
                return;
            }
            ChangeProfilePictureFailedHandler failed = ChangeProfilePictureFailed;
            if (failed != null)
            {
                failed(reason);
            }
        }

        /// <summary>
        /// Posts the picture as a multipart form; returns null on success, otherwise the reason.
        /// </summary>
        private string UploadPicture(string fileName)
        {
            string extension = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            string type;
            switch (extension)
            {
                case ".jpg":
                case ".jpeg":
                    type = "image/jpeg";
                    break;
                case ".gif":
                case ".png":
                case ".bmp":
                    type = "image/" + extension.Substring(1);
                    break;
                default:
                    return "Only jpg, jpeg, gif, bmp and png pictures can be used.";
            }
            if (!_client.SignedIn)
            {
                return "You are not signed in.";
            }
            byte[] picture = File.ReadAllBytes(fileName);
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            WritePart(body, boundary, "post_form_id", null, null, Encoding.UTF8.GetBytes(PostFormId));
            WritePart(body, boundary, "fb_dtsg", null, null, Encoding.UTF8.GetBytes(Dtsg));
            WritePart(body, boundary, "pic", Path.GetFileName(fileName), type, picture);
            byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
            body.Write(end, 0, end.Length);
            JsonParser json = new JsonParser(_client.Request("pic_upload.php", body.ToArray(), "multipart/form-data; boundary=" + boundary, 60000));
            if (json.HasErrors)
            {
                string description = JsonParser.GetString(json.Items, "errorDescription");
                return string.IsNullOrEmpty(description) ? json.ErrorMessage : description;
            }
            var payload = JsonParser.GetJsonObject(json.Items, "payload");
            PicSquare = JsonParser.GetString(payload, "pic_square");
            PicSmall = JsonParser.GetString(payload, "pic_small");
            return null;
        }

        private static void WritePart(Stream body, string boundary, string name, string fileName, string contentType, byte[] content)
        {
            string header = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"";
            if (fileName != null)
            {
                header += "; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType;
            }
            byte[] headerBytes = Encoding.UTF8.GetBytes(header + "\r\n\r\n");
            body.Write(headerBytes, 0, headerBytes.Length);
            body.Write(content, 0, content.Length);
            body.Write(new byte[] { 13, 10 }, 0, 2);
        }

        /// <summary>
        /// Posts message to the user's stream in the background.
        /// </summary>
        public void PublishMessageAsync(string message)
        {
            RestAsync("stream.publish", "message", message);
        }

        /// <summary>
        /// Posts message to the user's stream with an action link (actionText pointing at actionUrl) in the background.
        /// </summary>
        public void PublishActionAsync(string message, string actionText, string actionUrl)
        {
            StreamAction action = new StreamAction();
            action.text = message;
            action.action = actionText;
            action.action_url = actionUrl;
            RestAsync("stream.publish", "message", action.text, "action_links", "[{\"text\":\"" + JsonEscape(action.action) + "\",\"href\":\"" + JsonEscape(action.action_url) + "\"}]");
        }

        private static string JsonEscape(string text)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (c == '"' || c == '\\' || c < ' ')
                {
                    builder.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Makes the user a fan of the page in the background.
        /// </summary>
        public void BecomeFanAsync(long pageId)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (_client.SignedIn)
                    {
                        _client.Ajax("ajax/pages/fan_status.php", FacebookClient.Form("fbpage_id", pageId, "add", "1"));
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private void RestAsync(string method, params object[] pairs)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (_client.SignedIn)
                    {
                        _client.Rest(method, pairs);
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
