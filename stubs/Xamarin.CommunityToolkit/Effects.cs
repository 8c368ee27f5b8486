// Stand-in for Xamarin.CommunityToolkit (not the real library): TouchEffect and ShadowEffect as attached bindable properties; the device runs TouchEffect.Command on a tap, the rest are stored values.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.CreateAttached("AnimationDuration", typeof(int), typeof(TouchEffect), 0);
        public static readonly BindableProperty AnimationEasingProperty = BindableProperty.CreateAttached("AnimationEasing", typeof(Easing), typeof(TouchEffect), null);
        public static readonly BindableProperty PressedScaleProperty = BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEffect), 1.0);
        public static readonly BindableProperty HoveredScaleProperty = BindableProperty.CreateAttached("HoveredScale", typeof(double), typeof(TouchEffect), 1.0);
        public static readonly BindableProperty PressedOpacityProperty = BindableProperty.CreateAttached("PressedOpacity", typeof(double), typeof(TouchEffect), 1.0);
        public static readonly BindableProperty HoveredOpacityProperty = BindableProperty.CreateAttached("HoveredOpacity", typeof(double), typeof(TouchEffect), 1.0);

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);

        public static void SetCommand(BindableObject bindable, ICommand value) => bindable.SetValue(CommandProperty, value);

        public static object GetCommandParameter(BindableObject bindable) => bindable.GetValue(CommandParameterProperty);

        public static void SetAnimationDuration(BindableObject bindable, int value) => bindable.SetValue(AnimationDurationProperty, value);

        public static void SetAnimationEasing(BindableObject bindable, Easing value) => bindable.SetValue(AnimationEasingProperty, value);

        public static void SetPressedScale(BindableObject bindable, double value) => bindable.SetValue(PressedScaleProperty, value);

        public static void SetHoveredScale(BindableObject bindable, double value) => bindable.SetValue(HoveredScaleProperty, value);
    }

    public static class ShadowEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);
        public static readonly BindableProperty RadiusProperty = BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), 0.0);
    }
}
