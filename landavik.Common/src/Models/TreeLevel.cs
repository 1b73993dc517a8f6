/*
 * Defines two tree depths, First (0) and Second (1); Parent equals First, while Level1 and Item
 * both equal Second.
 */
namespace landavik.Common.Models
{
    public enum TreeLevel { First, Second, Parent = First, Level1 = Second, Item = Second };
}
