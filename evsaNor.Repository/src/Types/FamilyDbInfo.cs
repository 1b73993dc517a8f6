/*
 * Simple data record holding an id, a name and an active flag.
 */
using System;

namespace evsaNor.Repository.Types
{
    public class FamilyDbInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
