/*
 * Row of the Param table keyed by a Guid. It holds a Param number, a UserId and a FamilyDb, one
 * column for each value type (string, int, byte, DateTime and Guid), and audit fields named after
 * their properties.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;

namespace evsaNor.Repository.Entities
{
    [Table( "Param" )]
    public class ParamEntity
    {
        [PrimaryKey]
        [AutoIncrement]
        public Guid Id { get; set; }
        public int Param { get; set; }
        public Guid UserId { get; set; }
        /// <summary>
        /// FamilyDb is the only column besides the key that has an index.
        /// </summary>
        [Indexed( "IX_Param_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }
        public string ValStr { get; set; }
        public int ValInt { get; set; }
        public byte ValByte { get; set; }
        public DateTime ValDateTime { get; set; }
        public Guid ValGuid { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }

        public ParamEntity()
        {
        }
    }
}
