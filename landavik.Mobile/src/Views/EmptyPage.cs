/*
 * Declares a page on the shared content page base, with its layout loaded from compiled XAML.
 */
namespace landavik.Mobile.Views {
    using landavik.Common.Views;
    using System.CodeDom.Compiler;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class EmptyPage : LANDAVIKContentPageBase {
        
        public EmptyPage() {
            // Builds the XAML-defined content; without this call that content is never loaded.
            this.InitializeComponent();
        }
    }
}
