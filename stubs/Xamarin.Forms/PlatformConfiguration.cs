// Stand-in for Xamarin.Forms (not the real library): platform-specifics (On<iOS>(), iOSSpecific Application/Page settings) as plain stored values.
using System;

namespace Xamarin.Forms
{
    public interface IConfigPlatform
    {
    }

    public interface IConfigElement<out T> where T : Element
    {
        T Element { get; }
    }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
    }

    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }

    internal sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformElementConfiguration(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform
    {
    }

    public sealed class Android : IConfigPlatform
    {
    }

    public sealed class Windows : IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust
    {
        Pan,
        Resize,
        Unspecified
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Application;
    using FormsPage = Xamarin.Forms.Page;

    public enum UIModalPresentationStyle
    {
        FullScreen,
        FormSheet,
        Automatic,
        OverFullScreen,
        PageSheet
    }

    public enum UIStatusBarAnimation
    {
        None,
        Slide,
        Fade
    }

    public static class Application
    {
        public static readonly BindableProperty EnableAccessibilityScalingForNamedFontSizesProperty = BindableProperty.Create("EnableAccessibilityScalingForNamedFontSizes", typeof(bool), typeof(FormsElement), true);

        public static bool GetEnableAccessibilityScalingForNamedFontSizes(BindableObject element) => (bool)element.GetValue(EnableAccessibilityScalingForNamedFontSizesProperty);

        public static void SetEnableAccessibilityScalingForNamedFontSizes(BindableObject element, bool value) => element.SetValue(EnableAccessibilityScalingForNamedFontSizesProperty, value);

        public static bool GetEnableAccessibilityScalingForNamedFontSizes(this IPlatformElementConfiguration<iOS, FormsElement> config) => GetEnableAccessibilityScalingForNamedFontSizes(config.Element);

        public static IPlatformElementConfiguration<iOS, FormsElement> SetEnableAccessibilityScalingForNamedFontSizes(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
        {
            SetEnableAccessibilityScalingForNamedFontSizes(config.Element, value);
            return config;
        }
    }

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(FormsPage), false);
        public static readonly BindableProperty ModalPresentationStyleProperty = BindableProperty.Create("ModalPresentationStyle", typeof(UIModalPresentationStyle), typeof(FormsPage), UIModalPresentationStyle.FullScreen);
        public static readonly BindableProperty PreferredStatusBarUpdateAnimationProperty = BindableProperty.Create("PreferredStatusBarUpdateAnimation", typeof(UIStatusBarAnimation), typeof(FormsPage), UIStatusBarAnimation.None);

        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);

        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);

        public static IPlatformElementConfiguration<iOS, FormsPage> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsPage> config, bool value)
        {
            SetUseSafeArea(config.Element, value);
            return config;
        }

        public static bool UsingSafeArea(this IPlatformElementConfiguration<iOS, FormsPage> config) => GetUseSafeArea(config.Element);

        public static UIModalPresentationStyle GetModalPresentationStyle(BindableObject element) => (UIModalPresentationStyle)element.GetValue(ModalPresentationStyleProperty);

        public static void SetModalPresentationStyle(BindableObject element, UIModalPresentationStyle value) => element.SetValue(ModalPresentationStyleProperty, value);

        public static IPlatformElementConfiguration<iOS, FormsPage> SetModalPresentationStyle(this IPlatformElementConfiguration<iOS, FormsPage> config, UIModalPresentationStyle value)
        {
            SetModalPresentationStyle(config.Element, value);
            return config;
        }

        public static UIModalPresentationStyle ModalPresentationStyle(this IPlatformElementConfiguration<iOS, FormsPage> config) => GetModalPresentationStyle(config.Element);

        public static UIStatusBarAnimation GetPreferredStatusBarUpdateAnimation(BindableObject element) => (UIStatusBarAnimation)element.GetValue(PreferredStatusBarUpdateAnimationProperty);

        public static void SetPreferredStatusBarUpdateAnimation(BindableObject element, UIStatusBarAnimation value) => element.SetValue(PreferredStatusBarUpdateAnimationProperty, value);

        public static IPlatformElementConfiguration<iOS, FormsPage> SetPreferredStatusBarUpdateAnimation(this IPlatformElementConfiguration<iOS, FormsPage> config, UIStatusBarAnimation value)
        {
            SetPreferredStatusBarUpdateAnimation(config.Element, value);
            return config;
        }

        public static UIStatusBarAnimation PreferredStatusBarUpdateAnimation(this IPlatformElementConfiguration<iOS, FormsPage> config) => GetPreferredStatusBarUpdateAnimation(config.Element);
    }
}
