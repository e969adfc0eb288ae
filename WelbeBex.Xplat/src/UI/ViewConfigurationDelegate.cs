/*
 * Callback type that configures a view; TView must be a reference type and is contravariant.
 */
namespace WelbeBex.Xplat.UI
{
    public delegate void ViewConfigurationDelegate<in TView>(TView view) where TView : class;
}
