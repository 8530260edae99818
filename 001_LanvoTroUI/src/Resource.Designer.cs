#pragma warning disable 1591

    namespace LanvoTro.UI {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        [global::System.ObsoleteAttribute("Resource class from LanvoTro.UI.Resources.Resource is available through LanvoTro.Resource")]
        public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {
            public Resource() { }
        }
    }
#pragma warning restore 1591
