using System;
using System.Collections.Generic;
using System.Windows;
using WelbeBex.Xplat.UI.WPF;

namespace WelbeBex.Xplat.UI
{
	public static class ViewExtensions
	{
		/// <summary>
		/// The native view class behind each view interface that is created by its interface.
		/// </summary>
		static readonly Dictionary<Type, Type> NativeViewTypes = new Dictionary<Type, Type>
		{
			[typeof(IImageView)] = typeof(XImageView),
			[typeof(IImageButton)] = typeof(XImageButton),
			[typeof(IIconTextButton)] = typeof(XIconTextButton),
			[typeof(ITextButton)] = typeof(XTextButton),
			[typeof(ISlider)] = typeof(XSlider),
			[typeof(IListView)] = typeof(XListView),
			[typeof(IListViewRow)] = typeof(XListViewRow),
			[typeof(IListViewSectionHeader)] = typeof(XListViewSectionHeader),
		};

		/// <summary>
		/// Creates a view, of the native class behind <typeparamref name="TView"/> when that is an interface, gives it
		/// its defaults, then has <paramref name="configure"/> configure it.
		/// </summary>
		public static TView CreateView<TView>(this object owner, ViewConfigurationDelegate<TView> configure = null) where TView : class
		{
			// Types not in the table, and classes, are created as they are. Whatever type results
			// needs a public parameterless constructor.
			var type = NativeViewTypes.TryGetValue(typeof(TView), out var nativeType) ? nativeType : typeof(TView);
			var view = (TView)Activator.CreateInstance(type);

			(view as IView)?.ConfigureDefaults();
			// Defaults are set first, so configure can override any of them.
			configure?.Invoke(view);

			return view;
		}

		/// <summary>
		/// The view as its native class, after <paramref name="configure"/> has configured it as such.
		/// </summary>
		public static TNative AsNative<TNative>(this IView view, Action<TNative> configure = null) where TNative : class
		{
			// This is a hard cast: a view that is not a TNative throws InvalidCastException before
			// configure runs.
			var native = (TNative)view;
			configure?.Invoke(native);
			return native;
		}

		public static FrameworkElement AsNative(this IView view, Action<FrameworkElement> configure = null) => view.AsNative<FrameworkElement>(configure);
	}
}
