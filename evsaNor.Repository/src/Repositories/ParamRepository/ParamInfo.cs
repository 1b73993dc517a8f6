/*
 * Pairs a parameter identifier with its type and a default value kept as text.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.ParamRepository
{
    public class ParamInfo
    {
        public eParam ParamId { get; set; }
        public eParamType ParamType { get; set; }
        public string DefaultVal { get; set; }

        /// <summary>
        /// The default value is an empty string unless the caller passes one.
        /// </summary>
        public ParamInfo (eParam id, eParamType type, string defVal="")
        {
            ParamId = id;
            ParamType = type;
            DefaultVal = defVal;
        }
    }
}
