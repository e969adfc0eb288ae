/*
 * Declares the contracts the UI layer codes against, as interfaces only. IView is the base for
 * most controls here and IViewController the base for screens. Navigation and tab-bar controllers
 * are themselves view controllers that hold arrays of child controllers. Each controller exposes
 * links to its parent, its containers and the controllers it presents or is presented by, plus a
 * Shared and a Native hook for each lifecycle stage. Progress bar, slider and toggle switch pair a
 * plain setter with an animated Set method, and the slider, toggle switch and text field raise
 * events with typed arguments.
 */
using System;

namespace WelbeBex.Xplat.UI
{
    /// <summary>
    /// Child controllers are held in an array exposed both as a settable property and through
    /// SetControllers, which adds an animated flag; TopController is read-only here.
    /// </summary>
    public interface INavigationController : IViewController
    {
        /// <summary>
        /// The bar configuration is read-only through this interface; a new one is supplied through
        /// ConfigureNavigationBar.
        /// </summary>
        NavigationBarConfiguration NavigationBarConfiguration { get; }
        IViewController[] Controllers { get; set; }
        IViewController TopController { get; }

        void SetControllers(IViewController[] controllers, bool animated);
        void PushController(IViewController controller, bool animated);
        IViewController PopController(bool animated);
        IViewController[] PopToRootController(bool animated);
        IViewController[] PopToController(IViewController controller, bool animated);

        void ConfigureNavigationBar(NavigationBarConfiguration configuration);
    }

    public interface INavigationItem
    {
        String Title { get; set; }
        IBarButtonItem LeftBarButtonItem { get; set; }
        IBarButtonItem RightBarButtonItem { get; set; }
        IView TitleView { get; set; }
    }

    public interface IProgressBar : IView
    {
        float Progress { get; set; }
        void SetProgress(float progress, bool animated);
    }

    public interface ISlider : IView
    {
        float Value { get; set; }
        void SetValue(float value, bool animated);

        event EventHandler<SliderValueChangedEventArgs> ValueChanged;
    }

    public interface ISpinner : IView
    {
        Colour Colour { get; set; }
        void Start();
        void Stop();
    }

    /// <summary>
    /// Selection is exposed two ways, as an int SelectedIndex and as the SelectedController itself,
    /// and both are settable.
    /// </summary>
    public interface ITabBarController : IViewController
    {
        TabBarConfiguration TabBarConfiguration { get; }
        IViewController[] Controllers { get; set; }
        int SelectedIndex { get; set; }
        IViewController SelectedController { get; set; }

        void ConfigureTabBar(TabBarConfiguration configuration);

        event EventHandler<TabBarItemActionedEventArgs> TabBarItemActioned;
    }

    public interface ITabBarItem : IBarItem
    {
        Image SelectedImage { get; set; }
        /// <summary>
        /// The label colours are nullable, so null leaves them unset rather than standing for any
        /// colour.
        /// </summary>
        Colour? UnselectedLabelColour { get; set; }
        Colour? SelectedLabelColour { get; set; }
        String BadgeValue { get; set; }
    }

    public interface ITextButton : IButtonView
    {
        float BorderWidth { get; set; }
        Colour BorderColour { get; set; }
        float CornerRadius { get; set; }
        Colour HighlightedBackgroundColour { get; set; }
        Font Font { get; set; }
        Colour TextColour { get; set; }
        Colour HighlightedTextColour { get; set; }
        String Text { get; set; }
    }

    public interface ITextField : IView
    {
        float BorderWidth { get; set; }
        Colour BorderColour { get; set; }
        float CornerRadius { get; set; }
        Font Font { get; set; }
        Colour TextColour { get; set; }
        String Text { get; set; }
        Colour PlaceholderTextColour { get; set; }
        String PlaceholderText { get; set; }
        HorizontalGravity HorizontalGravity { get; set; }
        VerticalGravity VerticalGravity { get; set; }
        Boolean IsMultiLine { get; set; }
        bool IsMasked { get; set; }

        event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public interface IToggleSwitch : IView
    {
        bool On { get; set; }
        void SetOn(bool on, bool animated);

        event EventHandler<ToggleSwitchValueChangedEventArgs> ValueChanged;
    }

    /// <summary>
    /// Size is read-only here and is given both as whole ints and as floats, so callers pick the
    /// precision they need.
    /// </summary>
    public interface IView
    {
        bool IsHidden { get; set; }
        int Width { get; }
        int Height { get; }
        float WidthFloat { get; }
        float HeightFloat { get; }
        Colour BackgroundColour { get; set; }

        void ConfigureDefaults();
    }

    public interface IViewController
    {
        IContainerView View { get; }
        String Title { get; set; }
        IViewController ParentController { get; }
        ITabBarItem TabBarItem { get; }
        INavigationItem NavigationItem { get; }
        ITabBarController TabBarController { get; }
        INavigationController NavigationController { get; }
        IViewController PresentedController { get; }
        IViewController PresentingController { get; }
        bool HidesBottomBarWhenPushed { get; set; }

        void OnConstructing();

        /// <summary>
        /// Each lifecycle stage, from load through appearing and disappearing to unload, is split
        /// into a Shared hook and a Native hook with the same arguments; the appearing and
        /// disappearing hooks carry the animated flag.
        /// </summary>
        void OnViewLoadedShared();
        void OnViewLoadedNative();

        void OnAfterViewLoadedShared();
        void OnAfterViewLoadedNative();

        void OnViewAppearingShared(bool animated);
        void OnViewAppearingNative(bool animated);

        void OnViewAppearedShared(bool animated);
        void OnViewAppearedNative(bool animated);

        void OnViewDisappearingShared(bool animated);
        void OnViewDisappearingNative(bool animated);

        void OnViewDisappearedShared(bool animated);
        void OnViewDisappearedNative(bool animated);

        void OnViewUnloadedShared();
        void OnViewUnloadedNative();

        /// <summary>
        /// completion is optional and defaults to null, so callers may present or dismiss without a
        /// callback.
        /// </summary>
        void PresentController(IViewController controllerToPresent, bool animated, Action completion = null);
        void DismissController(bool animated, Action completion = null);

        /// <summary>
        /// Child containment is split over two members: AddChildController takes the child, and
        /// DidMoveToParentController takes the parent.
        /// </summary>
        void AddChildController(IViewController childController);
        void DidMoveToParentController(IViewController parentController);
    }
}
