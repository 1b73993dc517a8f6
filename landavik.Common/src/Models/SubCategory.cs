/*
 * Adapts a subcategory entity as a second-level tree child whose parent id is its category id. It
 * keeps the category entity so it can show the category's name and borrow its colour when it has
 * none of its own.
 */
using evsaNor.Repository.Entities;
using System;
using System.Drawing;

namespace landavik.Common.Models
{
    public class SubCategory : SubCategoryEntity, IEntityModel, IF4FTreeViewItem, IChildEntityModel
    {
        public SubCategory() : base()
        {
        }

        public SubCategory(SubCategoryEntity otherBase, CategoryEntity categoryEntity) : base(otherBase)
        {
            Category = categoryEntity;
            Level = TreeLevel.Second;
            // Subcategories built from an entity are deletable by default; the parameterless
            // constructor leaves CanDelete false and Level unset.
            CanDelete = true;
        }

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;

        public Guid ParentId => CategoryId;

        public CategoryEntity Category { get; protected set; }
        public string CategoryName => Category?.Name ?? string.Empty;

        public Color DisplayCategoryColor
        {
            get
            {
                // Without its own colour the subcategory falls back to its category's; when
                // Category is null, as after the parameterless constructor, it is transparent.
                if (SubcatColor == null)
                {
                    if (Category?.CatColor == null)
                        return Color.Transparent;

                    return Color.FromArgb(Category.CatColor.Value);
                }

                // The subcategory's own colour wins even when its category also has one.
                return Color.FromArgb(SubcatColor.Value);
            }
        }

        public bool CategoryColorVisible => true;

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
