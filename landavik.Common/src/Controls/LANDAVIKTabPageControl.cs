using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// Tabs over content: its children are one LANDAVIKTabButtons row and LANDAVIKTabPage pages.
    /// A tap on a tab selects it and runs SelectedPageChanged with the tab's index (an int).
    /// With IsSelectPage, only the page at that index is shown; otherwise the pages stay as they
    /// are and the command alone reacts to the tab.
    /// </summary>
    public class LANDAVIKTabPageControl : StackLayout
    {
        public static readonly BindableProperty IsSelectPageProperty =
            BindableProperty.Create(nameof(IsSelectPage), typeof(bool), typeof(LANDAVIKTabPageControl), true,
                propertyChanged: (b, o, n) => ((LANDAVIKTabPageControl)b).ShowSelectedPage());

        public bool IsSelectPage
        {
            get => (bool)GetValue(IsSelectPageProperty);
            set => SetValue(IsSelectPageProperty, value);
        }

        public static readonly BindableProperty SelectedPageChangedProperty =
            BindableProperty.Create(nameof(SelectedPageChanged), typeof(ICommand), typeof(LANDAVIKTabPageControl), null);

        public ICommand SelectedPageChanged
        {
            get => (ICommand)GetValue(SelectedPageChangedProperty);
            set => SetValue(SelectedPageChangedProperty, value);
        }

        public int SelectedIndex { get; private set; }

        public LANDAVIKTabPageControl()
        {
            Orientation = StackOrientation.Vertical;
            Spacing = 0;
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            if (view is LANDAVIKTabButtons buttons)
            {
                buttons.TabTapped += (s, index) => SelectPage(index);
                // The first tab starts selected; tabs added later are marked when one is tapped.
                buttons.ChildAdded += (s, e) => buttons.Select(SelectedIndex);
                buttons.Select(SelectedIndex);
            }
            if (view is LANDAVIKTabPage)
                ShowSelectedPage();
        }

        /// <summary>
        /// Selects the tab at index and runs SelectedPageChanged with it.
        /// </summary>
        public void SelectPage(int index)
        {
            if (index < 0)
                return;

            SelectedIndex = index;
            foreach (var buttons in Children.OfType<LANDAVIKTabButtons>())
                buttons.Select(index);
            ShowSelectedPage();

            if (SelectedPageChanged != null && SelectedPageChanged.CanExecute(index))
                SelectedPageChanged.Execute(index);
        }

        private void ShowSelectedPage()
        {
            if (!IsSelectPage)
                return;

            var pages = Children.OfType<LANDAVIKTabPage>().ToList();
            for (int i = 0; i < pages.Count; i++)
                pages[i].IsVisible = i == SelectedIndex;
        }
    }
}
