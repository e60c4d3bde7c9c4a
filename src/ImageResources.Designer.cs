/// <summary>
///   A strongly-typed resource class, for looking up images and icons.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ImageResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(ResourceStrings.LookupString(843924718), typeof(ImageResources).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Gets the culture that overrides the current thread's CurrentUICulture
    ///   for all resource lookups using this strongly typed resource class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Sets the culture that overrides the current thread's CurrentUICulture
    ///   for all resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap01() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924618), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap02() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924634), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap03() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924650), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap04() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924666), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap05() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843910421), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap06() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924554), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap07() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924568), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap08() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924597), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap09() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924480), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap10() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924510), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Icon GetIcon01() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924534), resourceCulture);
        return ((global::System.Drawing.Icon)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap11() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924432), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap12() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924449), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap13() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843909707), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap14() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924364), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap15() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924376), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap16() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924404), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap17() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843910323), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap18() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924298), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap19() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924313), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap20() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924346), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap21() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924248), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap22() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924285), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Icon GetIcon02() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924176), resourceCulture);
        return ((global::System.Drawing.Icon)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap23() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924212), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Icon GetIcon03() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924107), resourceCulture);
        return ((global::System.Drawing.Icon)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap24() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924126), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap25() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924130), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap26() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924156), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap27() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924055), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap28() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924070), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap29() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924073), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap30() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924088), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap31() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923979), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap32() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923993), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap33() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843924009), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap34() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923910), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap35() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923913), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap36() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923943), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap37() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923967), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap38() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923841), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap GetBitmap39() {
        object obj = GetResourceManager().GetObject(ResourceStrings.LookupString(843923859), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
}
