using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// A profile picture fitted into a MaxSize square. The picture comes from a local file or from
    /// a web address; a downloaded picture is kept as a .jpg in CachePath, named after its address,
    /// and read from there the next time. Skin.DefaultProfile is drawn while there is no picture
    /// (an empty address, a download still running or one that failed).
    /// </summary>
    public class ProfilePicture : DiscoveryControl
    {
        public enum EVerticalAlignment
        {
            Top, Middle, Bottom
        }

        /// <summary>
        /// Folder of the downloaded pictures; nothing is cached while it is not set.
        /// </summary>
        public static string CachePath { get; set; }

        private Image _picture;
        private int _maxSize;

        public EVerticalAlignment VerticalAlignment = EVerticalAlignment.Top;

        /// <summary>
        /// A thin border around the picture.
        /// </summary>
        public bool Frame = true;

        /// <summary>
        /// Skin.Frame50x50 drawn over the picture.
        /// </summary>
        public bool Frame50x50;

        /// <summary>
        /// Rounded corners for the picture and its border.
        /// </summary>
        public bool RoundFrame;

        /// <summary>
        /// Repainted when there is no Parent, for a picture drawn by hand through Draw.
        /// </summary>
        public Control InvalidateParent { get; set; }

        /// <summary>
        /// Raised after drawing, with the Graphics it drew on.
        /// </summary>
        public event PaintEventHandler Painted;

        public ProfilePicture(Control parent, string pictureUrl)
        {
            MaxSize = 50;
            Parent = parent;
            Load(pictureUrl);
        }

        /// <summary>
        /// Side of the square the picture is fitted into; Width and Height follow it.
        /// </summary>
        public int MaxSize
        {
            get { return _maxSize; }
            set
            {
                _maxSize = value;
                Width = value;
                Height = value;
            }
        }

        public int Right
        {
            get { return X + Width; }
        }

        public int Bottom
        {
            get { return Y + Height; }
        }

        private void Load(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
            {
                _picture = ReadPicture(url);
                return;
            }

            string cacheFile = string.IsNullOrEmpty(CachePath) ? null : Path.Combine(CachePath, CacheName(url));
            if (cacheFile != null && File.Exists(cacheFile))
            {
                _picture = ReadPicture(cacheFile);
                if (_picture != null)
                    return;
            }

            ThreadPool.QueueUserWorkItem(delegate { Download(url, cacheFile); });
        }

        /// <summary>
        /// Runs on a pool thread. The file is written only when the data is a picture, so the cache
        /// never holds a broken download.
        /// </summary>
        private void Download(string url, string cacheFile)
        {
            Image picture;
            try
            {
                byte[] data;
                using (WebClient client = new WebClient())
                {
                    data = client.DownloadData(url);
                }
                picture = ReadPicture(data);
                if (picture == null)
                    return;
                if (cacheFile != null)
                    File.WriteAllBytes(cacheFile, data);
            }
            catch
            {
                return;
            }

            Control target = Parent ?? InvalidateParent;
            if (target != null && target.IsHandleCreated && !target.IsDisposed)
            {
                target.BeginInvoke((MethodInvoker)delegate
                {
                    _picture = picture;
                    Invalidate();
                });
            }
            else
            {
                _picture = picture;
            }
        }

        /// <summary>
        /// Hex MD5 of the address, so every address has its own file and finds it again.
        /// </summary>
        private static string CacheName(string url)
        {
            StringBuilder name = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(url)))
                    name.Append(b.ToString("x2"));
            }
            return name.Append(".jpg").ToString();
        }

        private static Image ReadPicture(string path)
        {
            try
            {
                return ReadPicture(File.ReadAllBytes(path));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A copy that keeps neither the file nor the stream open; null when the data is no picture.
        /// </summary>
        private static Image ReadPicture(byte[] data)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch
            {
                return null;
            }
        }

        public override void Invalidate()
        {
            if (Parent == null && InvalidateParent != null && !InvalidateParent.IsDisposed)
                InvalidateParent.Invalidate(new Rectangle(X - 1, Y - 1, Width + 2, Height + 2));
            else
                base.Invalidate();
        }

        public override void OnPaint(Graphics g)
        {
            Draw(g);
            base.OnPaint(g);
        }

        /// <summary>
        /// Draws at X and Y: the picture fitted into the MaxSize square, centred across and placed
        /// by VerticalAlignment down, then the frames, then Painted.
        /// </summary>
        public void Draw(Graphics g)
        {
            Image image = _picture ?? Skin.DefaultProfile;
            if (image == null || _maxSize <= 0)
                return;

            float scale = Math.Min((float)_maxSize / image.Width, (float)_maxSize / image.Height);
            int width = (int)(image.Width * scale);
            int height = (int)(image.Height * scale);
            int top = Y;
            if (VerticalAlignment == EVerticalAlignment.Middle)
                top += (_maxSize - height) / 2;
            else if (VerticalAlignment == EVerticalAlignment.Bottom)
                top += _maxSize - height;
            Rectangle rect = new Rectangle(X + (_maxSize - width) / 2, top, width, height);

            GraphicsPath outline = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1), RoundFrame ? 4 : 0);
            Region clip = g.Clip;
            if (RoundFrame)
                g.SetClip(outline, CombineMode.Intersect);
            g.DrawImage(image, rect);
            g.Clip = clip;

            if (Frame)
            {
                using (Pen pen = new Pen(Color.FromArgb(80, 0, 0, 0)))
                    g.DrawPath(pen, outline);
            }
            if (Frame50x50 && Skin.Frame50x50 != null)
                g.DrawImage(Skin.Frame50x50, rect);
            outline.Dispose();

            if (Painted != null)
                Painted(this, new PaintEventArgs(g, rect));
        }
    }
}
