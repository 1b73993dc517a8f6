using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// The colour of each slot; the Name and Err fields are in ColorsViewModel.cs.
    /// </summary>
    public partial class ColorsViewModel
    {
        private Color _primaryColor;
        private Color _pageBackgroundColor;
        private Color _navigationPrimaryColor;
        private Color _borderPrimaryColor;
        private Color _menuColor;
        private Color _menuTextColor;
        private Color _accentColor;
        private Color _lightTextColor;
        private Color _textColor;
        private Color _readOnlyColor;
        private Color _controlBackgroundColor;
        private Color _trans1Color;
        private Color _trans2Color;
        private Color _transBackgroundColor;
        private Color _transBorderColor;
    }
}
