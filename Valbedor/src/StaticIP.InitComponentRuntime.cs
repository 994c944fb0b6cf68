/*
 * Builds the StaticIP page at runtime from its XAML and then binds each named element to a field
 * of this partial page. Loading comes first because every lookup after it searches the name scope
 * that loading fills in.
 */
namespace Valbedor {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class StaticIP : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Fills the same named fields as a compiled component setup, but parses the page's XAML
        /// when the page is built.
        /// </summary>
        private void __InitComponentRuntime() {
            // Passing typeof(StaticIP) tells the loader which type's XAML to apply to this
            // instance.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(StaticIP));
            TopImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "TopImage");
            // The validation behaviours are looked up by name like the visual elements, so code
            // can reach them directly.
            LAN_IPAddressValidation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "LAN_IPAddressValidation");
            LAN_SubnetValidation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "LAN_SubnetValidation");
            LAN_GatewayValidation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "LAN_GatewayValidation");
            LAN_DNS1Validation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "LAN_DNS1Validation");
            LAN_DNS2Validation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "LAN_DNS2Validation");
            IPAddressValidation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "IPAddressValidation");
            SubnetValidation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "SubnetValidation");
            // Gateway is the only text entry fetched here; the other entries are reached through
            // their validators.
            Gateway = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Gateway");
            GatewayValidation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "GatewayValidation");
            DNS1Validation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "DNS1Validation");
            DNS2Validation = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Valbedor.IPAddressValidatorBehaviour>(this, "DNS2Validation");
            // Each name string must match an x:Name in the XAML.
            PageTitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "PageTitle");
        }
    }
}
