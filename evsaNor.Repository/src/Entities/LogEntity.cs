/*
 * Row of the Logs table holding a text value, its date and a sent flag; the empty constructor
 * leaves Id to callers.
 */
using System;
using SQLite;

namespace evsaNor.Repository.Entities
{
    [Table( "Logs" )]
    public class LogEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Value { get; set; }
        public DateTime Date { get; set; }
        public bool SendedToCloude { get; set; }

        public LogEntity()
        {
        }
    }
}
