// Stand-in for Mapsui.UI.Forms (not the real library): MapView and its pins as stored values; nothing is drawn.
using System.Collections.ObjectModel;

namespace Mapsui.UI.Forms
{
    public class MapView : Xamarin.Forms.View
    {
        public Map Map { get; set; }
        public Navigator Navigator { get; } = new Navigator();
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
    }

    public enum PinType
    {
        Pin
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Pin
    {
        public Pin(MapView mapView)
        {
            MapView = mapView;
        }

        public MapView MapView { get; }
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public float Scale { get; set; }
        public Position Position { get; set; }
        public Xamarin.Forms.Color Color { get; set; }
    }
}
