using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Xml.Serialization;
using System.IO;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// CookieHandler parses cookies in to a Dictionary of name and values. This makes it easier to both format a cookie to then be sent in an HttpRequest and update the Collection through parsing the reply.
    /// </summary>
    public sealed class CookieHandler
    {
        private bool _fromCache;

        /// <summary>
        /// Gets if we were able to find a cached record for this user.
        /// </summary>
        public bool FromCache
        {
            get { return _fromCache; }
        }
                
        /// <summary>
        /// Default internal constructor.
        /// </summary>
        internal CookieHandler()
        { 
        
        }
        /// <summary>
        /// Deserialize the cookie store from disk and load it in to the object, decrypting the values using the users password.
        /// </summary>
        internal CookieHandler(User user)
        {            
            string path = FacebookDiscoveryCache.GetPath(user.Email + ".cookies");

            if (File.Exists(path))
            {
                StreamReader read = null;
                try
                {                   
                    read = new StreamReader(path);

                    XmlSerializer Ser = new XmlSerializer(typeof(CookieStore));
                    CookieStore store = Ser.Deserialize(read) as CookieStore;

                    //first decrypt the postformid

                    user.PostFormId = Encrypt.DecryptString(store.pfid, user.Password);
                    user.Dtsg = Encrypt.DecryptString(store.dstg, user.Password);
                    user.Secret = Encrypt.DecryptString(store.secret, user.Password);
                    user.SessionKey = Encrypt.DecryptString(store.sessionkey, user.Password);
                    user.ID = store.id;
                    user.UsingHttps = store.usesHttps;

                    if (store != null)
                    {
                        foreach (string encCookie in store.cookies)
                        {
                            string cookie = Encrypt.DecryptString(encCookie, user.PostFormId);

                            int index = cookie.IndexOf(';');
                            if (index != -1)
                            {

                                string key = cookie.Substring(0, index);
                                string value = cookie.Substring(index + 1);
                                if (!Cookies.ContainsKey(key))
                                {
                                    Cookies.Add(key, value);
                                    _fromCache = true;
                                }
                            }
                        }
                    }

                }
                catch
                {

                }
                if (read != null)
                {
                    read.Close();
                }
            }
        }

        private volatile Dictionary<string /* Name */ , string /* Value */> _cookies = new Dictionary<string, string>();
        /// <summary>
        /// The Dictionary holding all the Cookie values.
        /// </summary>
        public Dictionary<string /* Name */, string /* Value */> Cookies
        {
            get { return _cookies; }
        }

        /// <summary>
        /// Serialize the cookies that are in the store to disk, using the users password to encrypt them.
        /// </summary>
        /// <param name="user"></param>
        public void Store(User user)
        {
            StreamWriter writer = null;
            string path = FacebookDiscoveryCache.GetPath(user.Email + ".cookies");
            try
            {                
                CookieStore store = new CookieStore();

                if (!string.IsNullOrEmpty(user.PostFormId))
                {
                    foreach (var kvp in Cookies)
                    {
                        store.cookies.Add(Encrypt.EncryptString(kvp.Key + ";" + kvp.Value, user.PostFormId));
                    }
                }
                store.pfid = Encrypt.EncryptString(user.PostFormId, user.Password);
                store.secret = Encrypt.EncryptString(user.Secret, user.Password);
                store.dstg = Encrypt.EncryptString(user.Dtsg, user.Password);
                store.sessionkey = Encrypt.EncryptString(user.SessionKey, user.Password);                
                store.id = user.ID;
                store.usesHttps = user.UsingHttps;
                
                writer = new StreamWriter(path);                 

                {
                    XmlSerializer serialzer = new XmlSerializer(typeof(CookieStore));
                    serialzer.Serialize(writer, store);
                }

            }
            catch
            { 
            
            }
            if (writer != null)
            {
                writer.Close();
            }
        }
        /// <summary>
        /// Empty the contents of the cookie dictionary, this will remove the `c_user` record and essentially reset the CookieHandler class.
        /// </summary>
        public void Clear()
        {
            Cookies.Clear();
        }

        /// <summary>
        /// Parses the HTTPWebResponse, taking any Set-Cookie requests and adding them to the Dictionary, overwriting any previous entries.
        /// </summary>
        /// <param name="response"></param>
        public void Parse(HttpWebResponse response)
        {
            lock (Cookies)
            {
                for (int i = 0; i < response.Headers.Count; i++)
                {
                    //if this is the set-cookie header, lets parse it.
                    if (response.Headers.Keys[i] == "Set-Cookie")
                    {
                        try
                        {
                            string cookie = response.Headers[i];

                            if (string.IsNullOrEmpty(cookie)) { break; }

                            //a cookie could be many ,'s long, but the expires field can contian a , which means we cannot
                            //do a simple split on the whole string, we need to do it in steps

                            string[] multicookies = cookie.Split(',');

                            List<string> cookies = new List<string>();

                            string tempCookie = null; //save the pieces for the expires field              
                            foreach (string s in multicookies)
                            {
                                if (s.Contains("; expires"))
                                {
                                    tempCookie = s;
                                    continue;
                                }
                                if (tempCookie != null)
                                {
                                    cookies.Add(tempCookie + s);
                                    tempCookie = null;
                                    continue;
                                }
                                cookies.Add(s);
                            }

                            foreach (string s in cookies)
                            {
                                string[] parts = s.Split(' ');


                                string[] cookieparts = parts[0].Split(new char[] { '=' }, 2);

                                string name = cookieparts[0];

                                string value = cookieparts[1];

                                //facebook sets deleted if you are supposed to remove that cookie
                                if (value.Substring(value.Length - 1) == ";") value = value.Substring(0, value.Length - 1);

                                if (value == "deleted")
                                {
                                    if (Cookies.ContainsKey(name))
                                    {
                                        Cookies.Remove(name);
                                    }
                                    continue;
                                }

                                if (Cookies.ContainsKey(name))
                                    Cookies[name] = value;
                                else
                                    Cookies.Add(name, value);
                            }

                        }
                        catch
                        {
                            continue;
                        }
                    }

                }
            }
        }
        
        /// <summary>
        /// Adds a Name,Value pair to the Cookies Dictionary. Overwrites any existing value with new value.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Add(string name, string value)
        {
            lock (Cookies)
            {
                if (Cookies.ContainsKey(name))
                {
                    Cookies[name] = value;
                    return;
                }
                Cookies.Add(name, value);
            }
        }

        /// <summary>
        /// Gets the cookie value for a specific cookie. If it does not exist, it will return an empty string.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string this[string name]
        {
            get
            {
                if (Cookies.ContainsKey(name))
                    return Cookies[name];

                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the cookie value for a specific cookie. If it does not exist, it will return 0, if its value could not be parsed to long, then it will also return 0.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public long GetLong(string name)
        {
            long i = 0;

            if (Cookies.ContainsKey(name))
            {
                long.TryParse(Cookies[name], out i);
            }

            return i;
        }
        /// <summary>
        /// Formats the Cookies Dictionary in to the form name=value; name2=value2 ;
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            lock (Cookies)
            {
                foreach (var kvp in Cookies)
                {
                    if (builder.Length > 0)
                        builder.Append("; ");

                    builder.Append(kvp.Key + "=" + kvp.Value);
                }
                return builder.ToString() + "; x-referer=http%3A%2F%2Fwww.facebook.com%2Fpresence%2Fpopout.php";
            }
        }
           

    }

    internal class Encrypt
    {
        public static string EncryptString(string Message, string Passphrase)
        {
            if (string.IsNullOrEmpty(Message)) { return Message; }
            if (string.IsNullOrEmpty(Passphrase)) { return Message; }

            byte[] Results;
            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();

            // Step 1. We hash the passphrase using MD5
            // We use the MD5 hash generator as the result is a 128 bit byte array
            // which is a valid length for the TripleDES encoder we use below

            System.Security.Cryptography.MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));

            // Step 2. Create a new TripleDESCryptoServiceProvider object
            System.Security.Cryptography.TripleDESCryptoServiceProvider TDESAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
            TDESAlgorithm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            // Step 3. Convert the input string to a byte[]
            byte[] ByteMessage = UTF8.GetBytes(Message);

            try
            {
                // Step 4. Attempt to encrypt the string
                System.Security.Cryptography.ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                Results = Encryptor.TransformFinalBlock(ByteMessage, 0, ByteMessage.Length);
            }
            finally
            {
                // Clear the TripleDes and Hashprovider services of any sensitive information
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            // Step 5. Return the encrypted string as a base64 encoded string
            return Convert.ToBase64String(Results);
        }

        public static string DecryptString(string Message, string Passphrase)
        {
            try
            {
                if (string.IsNullOrEmpty(Message)) { return Message; }
                if (string.IsNullOrEmpty(Passphrase)) { return Message; }

                byte[] Results;
                System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();

                // Step 1. We hash the passphrase using MD5
                // We use the MD5 hash generator as the result is a 128 bit byte array
                // which is a valid length for the TripleDES encoder we use below

                System.Security.Cryptography.MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));

                // Step 2. Create a new TripleDESCryptoServiceProvider object
                System.Security.Cryptography.TripleDESCryptoServiceProvider TDESAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

                // Step 3. Setup the decoder
                TDESAlgorithm.Key = TDESKey;
                TDESAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
                TDESAlgorithm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                // Step 4. Convert the input string to a byte[]
                byte[] DataToDecrypt = Convert.FromBase64String(Message);

                // Step 5. Attempt to decrypt the string
                try
                {
                    System.Security.Cryptography.ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                    Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
                }
                finally
                {
                    // Clear the TripleDes and Hashprovider services of any sensitive information
                    TDESAlgorithm.Clear();
                    HashProvider.Clear();
                }

                // Step 6. Return the decrypted string in UTF8 format
                return UTF8.GetString(Results);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
    [Serializable]
    public class CookieStore
    {
        public List<string> cookies = new List<string>();

        public string pfid = string.Empty;

        public string dstg = string.Empty;

        public string secret = string.Empty;

        public string sessionkey = string.Empty;

        public bool usesHttps = false;

        public long id = 0;
    }
}
