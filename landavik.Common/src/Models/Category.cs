/*
 * Adapts a category entity for the tree view and adds a display colour, plus a comparer that
 * treats categories with the same name as equal.
 */
using evsaNor.Repository.Entities;
using System.Collections.Generic;
using System.Drawing;

namespace landavik.Common.Models
{
    public class Category : CategoryEntity, IEntityModel, IF4FTreeViewItem, IParentEntityModel
    {
        public Category() : base()
        {
            IsExpanded = false;
            Level = TreeLevel.Second;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves Level at the enum's default value.
        /// </summary>
        public Category(CategoryEntity otherBase) : base(otherBase)
        {
            IsExpanded = false;
        }

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;
        public bool IsExpanded { get; set; }

        public Color DisplayCategoryColor
        {
            get
            {
                if (CatColor == null)
                    return Color.Transparent;

                // FromArgb reads the stored int as packed alpha, red, green and blue bytes, so a
                // value of 255 yields blue with alpha 0, which draws nothing.
                return Color.FromArgb(CatColor.Value);
            }
        }

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }

    public class CategoryNameComparer : IEqualityComparer<Category>
    {
        public bool Equals(Category x, Category y)
        {
            if (ReferenceEquals(x, y))
                return true;
            else if (x == null || y == null)
                return false;
            else
                return x.Name == y.Name;
        }

        public int GetHashCode(Category category)
        {
            if (category == null)
                return 0;
            else if (category.Name == null)
                return 0;
            else
                return category.Name.GetHashCode();
        }
    }
}
