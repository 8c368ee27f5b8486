/*
 * Turns an image URL into an ImageResult. A file in the local application-data folder named after
 * the URL's MD5 hash is used first, and the URL itself is loaded only when no such file exists.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Xamarin.Forms;

namespace BelvoLix.Converters
{
    public class ImageConverter : IValueConverter
    {
        public class ImageResult
        {
            public ImageSource Result { get; set; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var url = value as string;
            // A blank or null URL still returns an ImageResult, with Result left null.
            if (string.IsNullOrWhiteSpace(url))
                return new ImageResult();

            string hash;
            using (var md5 = MD5.Create())
            {
                // The name is the uppercase hex MD5 of the URL's UTF-8 bytes with the dashes
                // removed, which always gives 32 characters.
                hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url))).Replace("-", "");
            }
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), hash);
            if (File.Exists(path))
                return new ImageResult { Result = ImageSource.FromFile(path) };
            // If there is no cached file, a relative or malformed URL gives a null Result instead
            // of throwing.
            return new ImageResult { Result = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : null };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
