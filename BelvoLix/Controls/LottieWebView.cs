/*
 * Keeps an animation name and a loop flag as bindable values on a web view. Each change handler
 * stores the new value, reapplies the Lottie setup through SetLottie, then raises its matching
 * event. Values written back by the handlers already equal the stored ones, so the setters'
 * equality checks skip them.
 */
using System;
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public partial class LottieWebView : WebView
    {
        public event EventHandler AnimationChanged;
        public event EventHandler LoopChanged;

        /// <summary>
        /// Any exception thrown while applying the change is discarded, so AnimationChanged is
        /// raised only when SetLottie returns normally.
        /// </summary>
        static void HandleAnimationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var obj = bindable as LottieWebView;
                if (obj != null)
                {
                    obj.Animation = newValue?.ToString();
                    obj.SetLottie();
                    obj.AnimationChanged?.Invoke(obj, new EventArgs());
                }
            }
            catch
            {
                // Do Nothing
            }
        }

        static void HandleLoopPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var obj = bindable as LottieWebView;
                if (obj != null)
                {
                    // A null newValue makes this unboxing throw, and the catch below swallows it,
                    // so SetLottie and LoopChanged are skipped.
                    obj.Loop = (bool)newValue;
                    obj.SetLottie();
                    obj.LoopChanged?.Invoke(obj, new EventArgs());
                }
            }
            catch
            {
                // Do Nothing
            }
        }

        public bool Loop
        {
            get { return (bool)GetValue(LoopProperty); }
            set
            {
                // Skipping equal values means a handler writing back the current value does not
                // call SetValue again.
                if (Loop != value)
                {
                    SetValue(LoopProperty, value);
                }
            }
        }

        public string Animation
        {
            get { return (string)GetValue(AnimationProperty); }
            set
            {
                if (Animation != value)
                {
                    SetValue(AnimationProperty, value);
                }
            }
        }
    }
}
