using System.Threading.Tasks;

namespace landavik.Common.Managers.PictureManager
{
    /// <summary>
    /// The path, hash and document-path methods all take the same directory and name pair.
    /// </summary>
    public interface IPictureManager
    {
        string GetDocumPath(string objectDictionary, string sName);

        /// <summary>
        /// Both values come back through out parameters, which C# requires to be assigned on every
        /// normal return.
        /// </summary>
        void ExtractNameExt(string path, out string name, out string ext);
        /// <summary>
        /// Вычислить hash для картинки
        /// </summary>
        /// <param name="objectDictionary"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        string GetFileHash(string objectDictionary, string sName);

        /// <summary>
        /// Открыть галлерею с функцией отправки
        /// </summary>
        /// <param name="path">путь к файлу</param>
        void OpenGaleryApplication(string path);

        /// <summary>
        /// Сделать фоото с камеры
        /// </summary>
        /// <returns>возвращает путь к стриму с фотографие</returns>
        Task<string> TakePhotoFromCamera(string directory, string fileName);

        /// <summary>
        /// Выбрать изображение из галкерии
        /// </summary>
        /// <returns>возвращает путь к стриму с фотографие</returns>
        Task<string> PickPhotoFromGallery(string directory);

    }
}
