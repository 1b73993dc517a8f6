using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>A shared setting, sent under its name (e.g. "PlanVisible") with its value as text.</summary>
    public class ParamDb : NamedBaseItem
    {
        public string StrVal { get; set; }
        public byte[] ByteVal { get; set; }
    }
}
