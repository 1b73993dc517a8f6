// Stand-in for the unserved package Xam.Plugin.Media (Plugin.Media, Plugin.Media.Abstractions):
// the device's camera and photo gallery, with the members PictureManager uses.
// Both take their picture from the folder named by the environment setting LANDAVIK_MEDIA_DIR:
// the newest image file there. With the setting unset, the folder missing or no image in it, the
// result is null, as when the user cancels. TakePhotoAsync copies the picture to
// <CrossMedia.PicturesDirectory>/<Directory>/<Name>, where the camera saves on Android (the app's
// external Pictures folder, which the host sets to what its IPicturesService.GetPictureDir() gives).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly MediaImplementation _current = new MediaImplementation();

        public static MediaImplementation Current => _current;

        /// <summary>
        /// The app's picture folder; unset, "Pictures" under the current directory.
        /// </summary>
        public static string PicturesDirectory { get; set; }
    }

    public class MediaImplementation
    {
        public const string MediaDirSetting = "LANDAVIK_MEDIA_DIR";

        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp", ".heic" };

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.Run(() =>
            {
                string source = FindNewestPicture();
                if (source == null)
                    return null;

                string picturesDir = CrossMedia.PicturesDirectory;
                if (string.IsNullOrEmpty(picturesDir))
                    picturesDir = Path.Combine(Directory.GetCurrentDirectory(), "Pictures");

                string targetDir = string.IsNullOrEmpty(options?.Directory) ? picturesDir : Path.Combine(picturesDir, options.Directory);
                string name = string.IsNullOrEmpty(options?.Name)
                    ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(source)
                    : options.Name;

                Directory.CreateDirectory(targetDir);
                string target = Path.Combine(targetDir, name);
                File.Copy(source, target, true);
                return new MediaFile(target);
            });
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.Run(() =>
            {
                string source = FindNewestPicture();
                return source == null ? null : new MediaFile(source);
            });
        }

        private static string FindNewestPicture()
        {
            string dir = Environment.GetEnvironmentVariable(MediaDirSetting);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return null;

            return new DirectoryInfo(dir).EnumerateFiles()
                .Where(f => ImageExtensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Select(f => f.FullName)
                .FirstOrDefault();
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum MediaPickerModalPresentationStyle
    {
        FullScreen,
        OverFullScreen
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public int CompressionQuality { get; set; } = 100;
    }

    public class PickMediaOptions
    {
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }

        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The picture's bytes; the stand-in's files need no rotation.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }

    /// <summary>
    /// Raised when the user has not granted the camera or storage permission.
    /// </summary>
    public class MediaPermissionException : Exception
    {
        public MediaPermissionException()
            : base("Permission to the camera or the photos was not granted.")
        {
        }
    }
}
