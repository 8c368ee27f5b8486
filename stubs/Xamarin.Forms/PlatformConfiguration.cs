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
        PageSheet
    }

    public enum UIStatusBarAnimation
    {
        None,
        Slide
    }

    public static class Application
    {
        public static readonly BindableProperty EnableAccessibilityScalingForNamedFontSizesProperty = BindableProperty.Create("EnableAccessibilityScalingForNamedFontSizes", typeof(bool), typeof(FormsElement), true);

        public static void SetEnableAccessibilityScalingForNamedFontSizes(BindableObject element, bool value) => element.SetValue(EnableAccessibilityScalingForNamedFontSizesProperty, value);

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

        public static void SetModalPresentationStyle(BindableObject element, UIModalPresentationStyle value) => element.SetValue(ModalPresentationStyleProperty, value);

        public static IPlatformElementConfiguration<iOS, FormsPage> SetModalPresentationStyle(this IPlatformElementConfiguration<iOS, FormsPage> config, UIModalPresentationStyle value)
        {
            SetModalPresentationStyle(config.Element, value);
            return config;
        }

        public static void SetPreferredStatusBarUpdateAnimation(BindableObject element, UIStatusBarAnimation value) => element.SetValue(PreferredStatusBarUpdateAnimationProperty, value);

        public static IPlatformElementConfiguration<iOS, FormsPage> SetPreferredStatusBarUpdateAnimation(this IPlatformElementConfiguration<iOS, FormsPage> config, UIStatusBarAnimation value)
        {
            SetPreferredStatusBarUpdateAnimation(config.Element, value);
            return config;
        }
    }
}
