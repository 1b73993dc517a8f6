/*
 * Platform contract for finding the picture directory and opening a gallery application at a path.
 */
namespace landavik.Common.Services
{
    public interface IPicturesService
    {
        string GetPictureDir();
        void OpenGaleryApplication(string path);
    }
}
