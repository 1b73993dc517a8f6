using System;
using System.Linq;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// The row of tabs of a LANDAVIKTabPageControl; its children are LANDAVIKTabButton.
    /// A tap on a tab raises TabTapped with the tab's index.
    /// </summary>
    public class LANDAVIKTabButtons : StackLayout
    {
        public event EventHandler<int> TabTapped;

        public LANDAVIKTabButtons()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
        }

        /// <summary>
        /// Marks the tab at index as selected and the others as not.
        /// </summary>
        public void Select(int index)
        {
            var tabs = Children.OfType<LANDAVIKTabButton>().ToList();
            for (int i = 0; i < tabs.Count; i++)
                tabs[i].IsSelected = i == index;
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            if (view is LANDAVIKTabButton tab)
                tab.Tapped += Tab_Tapped;
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
            if (view is LANDAVIKTabButton tab)
                tab.Tapped -= Tab_Tapped;
        }

        private void Tab_Tapped(object sender, EventArgs e)
        {
            TabTapped?.Invoke(this, Children.OfType<LANDAVIKTabButton>().ToList().IndexOf((LANDAVIKTabButton)sender));
        }
    }
}
