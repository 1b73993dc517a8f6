using landavik.Common.Models;
using Xamarin.Forms;

namespace landavik.Mobile.ViewControls.LANDAVIKTreeViewControl
{
	/// <summary>
	/// Picks the row template of LANDAVIKTreeView by the item's tree level: first-level items get
	/// the group template (without the delete action when the item cannot be deleted), the others
	/// the entry template.
	/// </summary>
	public class LevelDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate FirstLevelTemplate { get; set; }
		public DataTemplate FirstLevelTemplateNoDelete { get; set; }
		public DataTemplate SecondLevelTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item is IF4FTreeViewItem treeItem && treeItem.Level == TreeLevel.First)
				return treeItem.CanDelete ? FirstLevelTemplate : FirstLevelTemplateNoDelete;

			return SecondLevelTemplate;
		}
	}
}
