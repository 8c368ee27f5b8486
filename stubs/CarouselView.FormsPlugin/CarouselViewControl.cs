// Stand-in for CarouselView.FormsPlugin (not the real library): CarouselViewControl, an ItemsView (one view per item from ItemTemplate); autoplay and indicators are stored values.
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ItemsView
    {
        public static readonly BindableProperty AutoplayIntervalProperty = BindableProperty.Create("AutoplayInterval", typeof(int), typeof(CarouselViewControl), 0);
        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create("ShowIndicators", typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty InfiniteScrollingProperty = BindableProperty.Create("InfiniteScrolling", typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty IndicatorsTintColorProperty = BindableProperty.Create("IndicatorsTintColor", typeof(Color), typeof(CarouselViewControl), Color.Default);
    }
}
