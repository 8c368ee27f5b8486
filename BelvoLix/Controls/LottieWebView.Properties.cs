/*
 * Declares the Animation and Loop bindable properties of LottieWebView and builds the web view's
 * source from them.
 */
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public partial class LottieWebView
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(LottieWebView), null, propertyChanged: HandleAnimationPropertyChanged);
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(LottieWebView), false, propertyChanged: HandleLoopPropertyChanged);

        public void SetLottie()
        {
            // Animation "cart" with Loop true gives lottie.html?animation=cart&loop=true. A null
            // Animation with Loop false gives lottie.html?animation=&loop=false.
            Source = "lottie.html?animation=" + Animation + "&loop=" + (Loop ? "true" : "false");
        }
    }
}
