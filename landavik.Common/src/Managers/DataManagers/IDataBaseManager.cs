using System;
using System.Threading.Tasks;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Менеджер работы с с БД
    /// </summary>
    public interface IDataBaseManager 
    {
        /// <summary>
        /// Инициализация / Первоначальное заполение системными справочниками
        /// </summary>
        Task InitData(IParamManager pManager = null, bool bFillAll = true);

        /// <summary>
        /// Текущий установленный язык словаря
        /// </summary>
        string GetCurrDictionaryLang();

        /// <summary>
        /// Смена языка заполняемого словаря
        /// </summary>
        /// <param name="fromLang"></param>
        /// <param name="toLang"></param>
        void ChangeDictionaryLanguage(string fromLang, string toLang);

        /// <summary>
        /// Проверка - БД пуста/заполнена
        /// </summary>
        /// <returns></returns>
        bool IsEmptyDb(Guid? idDB = null);
    }
}
