/*
 * Gives the process one Database through static members, and adds helpers for the assembly version
 * string and for comparing dotted version strings.
 */
using System;
using System.Linq;
using evsaNor.Repository.Repositories.ParamRepository;
using SQLite;

namespace evsaNor.DataAccess
{
    /// <summary>
    /// Holds one shared Database for the whole process; landavikConnection throws until Init has been
    /// called.
    /// </summary>
    public static class Global
    {
        public static Database landavikDB = new Database();

        public static SQLiteAsyncConnection landavikConnection { get { return landavikDB.Connection; } }

        public static void Init(string dbPath)
        {
            landavikDB.Init(dbPath);
        }

        public static string GetDllVersion()
        {
            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
            Version ver = assem.GetName().Version;
            // Always gives four parts, so an assembly version of 1.2 reads 1.2.0.0.
            return String.Format("{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision);
        }

        /// <summary>
        /// Returns false only when verFile is greater than verApp at the first part where they
        /// differ: 2.1.0 against 2.0.9 gives false, 2.0.9 against 2.1.0 gives true. Only parts both
        /// strings have are compared, so 2.0 against 2.0.5 gives true.
        /// </summary>
        public static Boolean CheckVersion(string verFile, string verApp)
        {
            var bResult = true;
            var fileParts = verFile.Split('.');
            var appParts = verApp.Split('.');
            var loopTo = Math.Min(fileParts.Count(), appParts.Count());
            for (int j = 0; j < loopTo; j++)
            {
                // Convert.ToInt32 throws FormatException on a part that is not a number, such as
                // the empty part in 2..0.
                var filePart = Convert.ToInt32(fileParts[j]);
                var appPart = Convert.ToInt32(appParts[j]);
                if (filePart < appPart)
                {
                    break;
                }

                if (filePart > appPart)
                {
                    bResult = false;
                    break;
                }
            }

            return bResult;
        }
    }
}
