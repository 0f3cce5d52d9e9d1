/*
 * Shows a remote image by downloading it once into a cache file named after a hash of its URL,
 * then loading the bitmap from that file. Setting ImageUrl clears the picture and starts Load, and
 * a later change of URL makes an earlier load drop its result.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace EvtaRia.Controls
{
    /// <summary>An image loaded from ImageUrl through a file cache in ImageCacheFolder (downloaded once).</summary>
    public class CachedImage : Image
    {
        private string _imageUrl;

        public static string ImageCacheFolder { get; set; }

        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                _imageUrl = value;
                Load(value);
            }
        }

        /// <summary>
        /// async void, so failures must be caught inside; any error leaves Source null.
        /// </summary>
        private async void Load(string url)
        {
            Source = null;
            if (string.IsNullOrEmpty(url)) return;
            try
            {
                string folder = ImageCacheFolder ?? Path.Combine(Path.GetTempPath(), "image-cache");
                string file = Path.Combine(folder, FileName(url));
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(folder);
                    using var client = new WebClient();
                    // The download goes to a ".part" file and is moved afterwards, so a partial
                    // download never sits under the cached name.
                    await client.DownloadFileTaskAsync(url, file + ".part");
                    // A load of the same URL may have finished first, in which case its file is
                    // kept.
                    if (!File.Exists(file)) File.Move(file + ".part", file);
                }
                // The URL may have changed during the await; a stale load stops here instead of
                // overwriting the newer image.
                if (url != _imageUrl) return;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit, so the cache file is not kept open
                // afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(file);
                image.EndInit();
                Source = image;
            }
            catch (Exception)
            {
                // A missing or broken image leaves the control empty.
            }
        }

        private static string FileName(string url)
        {
            using var sha = SHA1.Create();
            // The name is 40 hex digits of the SHA-1 hash plus the extension of the URL path, such
            // as ".png", or ".img" when there is none.
            var hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
            var ext = Path.GetExtension(new Uri(url).AbsolutePath);
            return hash + (string.IsNullOrEmpty(ext) ? ".img" : ext);
        }
    }
}
