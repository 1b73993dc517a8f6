/*
 * Holds the two string codes stored for a person's gender.
 */
namespace evsaNor.Repository.Entities
{
    public static class Gender
    {
        public const string Male = "1";

        public const string Female = "2";
    }
}
