/*
 * A plain data holder that pairs an integer value with an icon name and a display name.
 */
namespace landavik.Mobile.Models
{
    public class ChoiceListItem
    {
        public int Value { get; set; }
        public string IconName { get; set; }
        public string Name { get; set; }
    }
}
