/*
 * Handles document and photo files: it builds storage paths under the picture directory, hashes
 * stored files, and takes or picks photos through the media plugin. Each media action sets the
 * IsBackUpnEnable parameter to true before it starts and back to false about a second after it
 * ends, and the finally blocks make sure the reset runs even on early returns. Failures of media
 * actions are shown to the user in a popup and logged, and the method then returns null instead of
 * throwing. Its services come from AFContainer when the object is built.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using landavik.Common.Services;
using landavik.Common.Managers.DataManagers;
using Plugin.Media;
using Plugin.Media.Abstractions;

using evsaNor.Repository.Repositories;
using ParamRepository = evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync;

using landavik.Common.Resources;
using landavik.Common.Logging;

namespace landavik.Common.Managers.PictureManager
{
    public class PictureManager : IPictureManager
    {
        private readonly IPicturesService pictureService;
        private readonly IParamManager paramManager;
        private readonly IPopupService popupService;

        public PictureManager()
        {
            pictureService = AFContainer.PicturesService;
            paramManager = AFContainer.ParamManager;
            popupService = AFContainer.PopupService;
        }

        #region Can

        /// <summary>
        /// Returns the subfolder for objectDictionary under the picture directory and creates it if
        /// it is missing. Any failure, such as a bad name or missing permission, gives null instead
        /// of an exception.
        /// </summary>
        public string GetPathForObject(string objectDictionary)
        {
            try
            {
                string path = pictureService.GetPictureDir();
                path = Path.Combine(path, objectDictionary);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// When no name is given, it makes one from the current time. The parts are not
        /// zero-padded, so hour 9 and minute 5 both end up as "95" inside the name. It returns null
        /// when the folder cannot be prepared.
        /// </summary>
        public string GetDocumPath(string objectDictionary, string sName)
        {
            string fullPath;

            if (string.IsNullOrEmpty(sName))
            {
                DateTime current = DateTime.Now;
                sName = string.Format("Doc-{0}{1}{2}{3}{4}{5}{6}.{7}", current.Year, current.Month, current.Day, current.Hour, current.Minute, current.Second, current.Millisecond, "jpg");
            }

            fullPath = GetPathForObject(objectDictionary);

            if (!string.IsNullOrEmpty(fullPath))
            {
                fullPath = Path.Combine(fullPath, sName);
                // If the picture directory path is rooted, Path.Combine ignores the documents
                // folder and keeps fullPath as it is.
                fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fullPath);
            }

            return fullPath;
        }

        /// <summary>
        /// Splits on the last '/' and the last '.'. For example, "a/b.jpg" gives name "b.jpg" (the
        /// extension is kept) and ext "jpg". A slash at position 0 is ignored, so "/x.png" keeps
        /// the whole string as the name. A trailing dot gives an empty ext.
        /// </summary>
        public void ExtractNameExt(string path, out string name, out string ext)
        {
            name = path;
            ext = string.Empty;
            int index = path.LastIndexOf("/");
            if (index > 0)
                name = path.Substring(index + 1);

            index = path.LastIndexOf(".");
            if (index > 0 && index < path.Length - 1)
                ext = path.Substring(index + 1);
        }

        /// <summary>
        /// Reads the whole file into memory and hashes it. A missing file or an empty file gives an
        /// empty string.
        /// </summary>
        public string GetFileHash(string objectDictionary, string sName)
        {
            string strHash = string.Empty;
            string fPath = GetDocumPath(objectDictionary, sName);
            if (!File.Exists(fPath)) return strHash;
            using (var fileStream = new FileStream(fPath, FileMode.Open, FileAccess.Read))
            {
                byte[] data = new byte[fileStream.Length];
                fileStream.Read(data, 0, (int)fileStream.Length);
                strHash = data.Length > 0 ? StringHashing.GetHash(data) : string.Empty;
                data = null;
            }

            return strHash;
        }

        /// <summary>
        /// Runs in the background without being awaited, so the media method returns before the
        /// parameter is set to false about a second later.
        /// </summary>
        private void BackupOn()
        {
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                paramManager.SetParamBool(ParamRepository.eParam.IsBackUpnEnable, false);
            });

        }

        /// <summary>
        /// Blocks until the parameter is stored, so it is set before the media action starts.
        /// </summary>
        private void BackupOff()
        {
            Task.Run(() => paramManager.SetParamBool(ParamRepository.eParam.IsBackUpnEnable, true)).Wait();
        }

        public void OpenGaleryApplication(string path)
        {
            try
            {
                BackupOff();
                pictureService.OpenGaleryApplication(path);
            }
            catch (Exception ex)
            {
                popupService.ShowInformation(CommonResources.Error, CommonResources.Error_DisplayingPhoto, GlobalResource.Close);
                LogErrorManager.LogError(ex, nameof(PictureManager), "OpenGaleryApplication");
            }
            finally
            {
                BackupOn();
            }
        }

        /// <summary>
        /// Returns the path where the plugin saved the photo. It returns null when the camera is
        /// missing or cannot take photos, when the capture gives no file, or on any error. Because
        /// the early return sits inside the try, the finally block still resets the backup
        /// parameter.
        /// </summary>
        public async Task<string> TakePhotoFromCamera(string directory, string fileName)
        {
            try
            {
                BackupOff();
                var crossMedia = CrossMedia.Current;

                if (!crossMedia.IsCameraAvailable || !crossMedia.IsTakePhotoSupported)
                    return null;

                var options = new StoreCameraMediaOptions()
                {
                    Directory = directory,
                    Name = fileName,
                    CompressionQuality = 50,
                };

                var file = await crossMedia.TakePhotoAsync(options);
                return file?.Path;


            }
            catch (MediaPermissionException)
            {
                await popupService.ShowInformation(CommonResources.Attention, CommonResources.Error_NoPermission, GlobalResource.Close);
                return null;
            }
            catch (Exception ex)
            {
                await popupService.ShowInformation(CommonResources.Error, ex.ToString(), GlobalResource.Close);
                LogErrorManager.LogError(ex, nameof(PictureManager), "TakePhotoFromCamera");
                return null;
            }
            finally
            {
                BackupOn();
            }
        }

        /// <summary>
        /// Unlike the camera path, the picked image is copied into the given directory by
        /// StoreFile. The method returns that copy's path, or an empty string when nothing was
        /// picked.
        /// </summary>
        public async Task<string> PickPhotoFromGallery(string directory)
        {
            try
            {
                BackupOff();
                var crossMedia = CrossMedia.Current;
                if (!crossMedia.IsPickPhotoSupported)
                    return null;

                MediaFile file = await crossMedia.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    CompressionQuality = 50,

                });
                return StoreFile(file, directory);
            }
            catch (MediaPermissionException)
            {
                await popupService.ShowInformation(CommonResources.Attention, CommonResources.Error_NoPermission, GlobalResource.Close);
                return null;
            }
            catch (Exception ex)
            {
                await popupService.ShowInformation(CommonResources.Error, ex.ToString(), GlobalResource.Close);
                LogErrorManager.LogError(ex, nameof(PictureManager), "PickPhotoFromGallery");
                return null;
            }
            finally
            {
                BackupOn();
            }
        }

        /// <summary>
        /// The file keeps its picked name, extension included, and its image is rotated for
        /// external storage while it is copied. CreateNew throws when a file with that name already
        /// exists, and PickPhotoFromGallery then shows the error and returns null.
        /// </summary>
        private string StoreFile(MediaFile file, string directory)
        {
            string path = string.Empty;

            if (file != null)
            {
                try
                {
                    string name;
                    string ext;

                    ExtractNameExt(file.Path, out name, out ext);
                    path = GetDocumPath(directory, name);

                    string sn = Path.GetDirectoryName(path);

                    if (!Directory.Exists(sn))
                    {
                        Directory.CreateDirectory(sn);
                    }

                    using (Stream fileStream = file.GetStreamWithImageRotatedForExternalStorage())
                    {
                        using (FileStream targetStream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                        {
                            fileStream.CopyTo(targetStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return path;
        }

        #endregion
    }
}
