/*
 * Provides a search box with an add button for filtering a list and adding new items. The search
 * box's text is bound to this view's Text property; setting Text through the property raises
 * OnFilterChanged and then runs FilterChangedCommand. Clicking the button passes the current
 * search text to OnAddNewItem and then to AddNewItemCommand. AddButtonVisibility shows or hides
 * the button.
 */
using landavik.Common.Controls;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class FilteringAndAddPartial : ContentView
  {
    /// <summary>
    /// Defaults to an empty string and binds two-way by default, so a parent binding to Text both
    /// reads and writes it.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create("Text", typeof(string), typeof(FilteringAndAddPartial), string.Empty, BindingMode.TwoWay, propertyChanged: null);

    public static BindableProperty FilterChangedCommandProperty =
        BindableProperty.Create("FilterChangedCommand", typeof(ICommand), typeof(FilteringAndAddPartial), null, BindingMode.Default, null, null);

    public static BindableProperty AddNewItemCommandProperty =
        BindableProperty.Create("AddNewItemCommand", typeof(ICommand), typeof(FilteringAndAddPartial), null, BindingMode.Default, null, null);

    public event EventHandler<string> OnAddNewItem;
    public event EventHandler<string> OnFilterChanged;

    public FilteringAndAddPartial()
    {
      InitializeComponent();
      AddButton.Clicked += AddButton_Clicked;

      // Makes this view the search box's binding source, so its text and Text mirror each other.
      SearchEdit.BindingContext = this;
      SearchEdit.SetBinding(LANDAVIKTextEdit.TextProperty, "Text");
    }

    /// <summary>
    /// The event runs before the command, and each gets the box's current text; either may be
    /// unset.
    /// </summary>
    private void AddButton_Clicked(object sender, EventArgs e)
    {
      OnAddNewItem?.Invoke(this, SearchEdit.Text);
      AddNewItemCommand?.Execute(SearchEdit.Text);
    }

    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      // Notifications run only after the value is stored, so handlers reading Text see the new
      // value.
      set
      {
        SetValue(TextProperty, value);
        OnFilterChanged?.Invoke(this, value);
        FilterChangedCommand?.Execute(value);
      }
    }

    public ICommand FilterChangedCommand
    {
      get { return (ICommand)GetValue(FilterChangedCommandProperty); }
      set { SetValue(FilterChangedCommandProperty, value); }
    }

    public ICommand AddNewItemCommand
    {
      get { return (ICommand)GetValue(AddNewItemCommandProperty); }
      set { SetValue(AddNewItemCommandProperty, value); }
    }

    /// <summary>
    /// Defaults to true, so the button shows unless hidden.
    /// </summary>
    public static readonly BindableProperty AddButtonVisibilityProperty =
        BindableProperty.Create("AddButtonVisibility", typeof(bool), typeof(FilteringAndAddPartial), true,
            BindingMode.Default, propertyChanged: AddButtonVisibilityChanged);

    public bool AddButtonVisibility
    {
      get => (bool)GetValue(AddButtonVisibilityProperty);
      set => SetValue(AddButtonVisibilityProperty, value);
    }
    private static void AddButtonVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
      FilteringAndAddPartial thePartial = (FilteringAndAddPartial)bindable;

      // Values that are not bool leave the button as it is.
      if (newValue is bool)
      {
        bool value = (bool)newValue;
        thePartial.AddButton.IsVisible = value;
      }
    }
  }
}
