/*
 * Checks how ProfilePicture gets its image: from a local HttpListener that answers one request,
 * from the .jpg it cached in a temporary CachePath, or from Skin.DefaultProfile when it has none.
 * The constructor sets CachePath and a lime DefaultProfile and Dispose restores them, and Drawn
 * reads the middle pixel of a 10 by 10 drawing to tell which image was used.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FacebookDiscovery.Forms;
using Xunit;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// A picture at a web address is downloaded into a .jpg in ProfilePicture.CachePath and read
    /// from there next time; without a picture Skin.DefaultProfile is drawn. Pictures are served
    /// from 127.0.0.1.
    /// </summary>
    [Collection("Forms")]
    public class ProfilePictureTests : IDisposable
    {
        private readonly string _cache = Path.Combine(Path.GetTempPath(), "pictures-" + Guid.NewGuid().ToString("N"));
        private readonly Image _defaultProfile = Skin.DefaultProfile;
        private readonly HttpListener _server = new HttpListener();
        private readonly ManualResetEvent _served = new ManualResetEvent(false);
        private readonly string _url;

        public ProfilePictureTests()
        {
            Directory.CreateDirectory(_cache);
            ProfilePicture.CachePath = _cache;
            Skin.DefaultProfile = Filled(Color.Lime);

            // Port 0 lets the system pick a free loopback port; the probe is stopped so the
            // HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _url = "http://127.0.0.1:" + port + "/pictures/1001_q.jpg";
        }

        public void Dispose()
        {
            if (_server.IsListening)
                _server.Stop();
            Skin.DefaultProfile = _defaultProfile;
            ProfilePicture.CachePath = null;
            Directory.Delete(_cache, true);
        }

        /// <summary>
        /// Answers the first request with the data.
        /// </summary>
        private void Serve(byte[] data)
        {
            _server.Start();
            // Only one context is requested, so a second download from the server would get no
            // answer.
            _server.BeginGetContext(result =>
            {
                HttpListenerContext context = _server.EndGetContext(result);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
                _served.Set();
            }, null);
        }

        private static Bitmap Filled(Color color)
        {
            Bitmap bitmap = new Bitmap(10, 10);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            return bitmap;
        }

        private static ProfilePicture Picture(string url)
        {
            ProfilePicture picture = new ProfilePicture(null, url);
            picture.MaxSize = 10;
            return picture;
        }

        /// <summary>
        /// The colour in the middle of the drawn picture.
        /// </summary>
        private static int Drawn(ProfilePicture picture)
        {
            using (Bitmap target = new Bitmap(10, 10))
            {
                using (Graphics g = Graphics.FromImage(target))
                    picture.Draw(g);
                return target.GetPixel(5, 5).ToArgb();
            }
        }

        [Fact]
        public void DownloadedPictureIsCachedAndReadBackWithoutTheServer()
        {
            byte[] red;
            using (MemoryStream stream = new MemoryStream())
            {
                Filled(Color.Red).Save(stream, ImageFormat.Png);
                red = stream.ToArray();
            }
            Serve(red);

            ProfilePicture downloaded = Picture(_url);
            Stopwatch wait = Stopwatch.StartNew();
            // The download runs apart from the test, so the drawing is polled every 50 ms for up
            // to 10 seconds until it turns red.
            while (Drawn(downloaded) != Color.Red.ToArgb() && wait.ElapsedMilliseconds < 10000)
                Thread.Sleep(50);
            // With the server stopped, the new ProfilePicture on the same address can only find
            // red in the cache.
            _server.Stop();

            Assert.Equal(Color.Red.ToArgb(), Drawn(downloaded));
            string[] files = Directory.GetFiles(_cache, "*.jpg");
            Assert.Single(files);
            // The cached .jpg holds exactly the served PNG bytes, so the download is stored as
            // received.
            Assert.Equal(red, File.ReadAllBytes(files[0]));
            Assert.Equal(Color.Red.ToArgb(), Drawn(Picture(_url)));
        }

        [Fact]
        public void DownloadThatIsNoPictureKeepsTheDefaultAndIsNotCached()
        {
            Serve(new byte[] { 60, 104, 116, 109, 108, 62 });

            ProfilePicture picture = Picture(_url);
            // The wait covers the request being answered; the half second after it gives the
            // picture time to handle the data before the checks.
            Assert.True(_served.WaitOne(10000));
            Thread.Sleep(500);

            Assert.Equal(Color.Lime.ToArgb(), Drawn(picture));
            // Neither a .jpg nor any other file was left in the cache.
            Assert.Empty(Directory.GetFiles(_cache));
        }

        [Fact]
        public void NoAddressDrawsTheDefaultProfile()
        {
            // An empty address draws the lime default.
            Assert.Equal(Color.Lime.ToArgb(), Drawn(Picture("")));
        }
    }
}
