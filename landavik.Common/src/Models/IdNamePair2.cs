/*
 * Holds an integer id with a name and shows the name as both its value and its text.
 */
namespace landavik.Common.Models
{
    /// <summary>
    /// Para: Id + Nazwa
    /// </summary>
    public class IdNamePair2
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public string Value
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Equality and the hash use only Id, so two pairs with id 3 and different names are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as IdNamePair2;
            if (other == null)
                return false;

            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
