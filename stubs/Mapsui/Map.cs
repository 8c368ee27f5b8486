// Stand-in for Mapsui (not the real library): map, layers, widgets, navigator and projection as stored values; nothing is fetched or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Mapsui.Layers;
using Mapsui.Widgets;

namespace Mapsui
{
    public class MPoint
    {
        public MPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Navigator
    {
        public MPoint Center { get; private set; }
        public double Resolution { get; private set; }

        public void NavigateTo(MPoint center, double resolution)
        {
            Center = center;
            Resolution = resolution;
        }

        /// <summary>
        /// The duration is ignored and the center changes at once here, unlike Mapsui, which
        /// animates the move over that many milliseconds.
        /// </summary>
        public void CenterOn(MPoint center, long duration)
        {
            Center = center;
        }

        public void ZoomTo(double resolution, long duration)
        {
            Resolution = resolution;
        }
    }

    public class Map
    {
        public string CRS { get; set; }
        public LayerCollection Layers { get; } = new LayerCollection();
        public List<IWidget> Widgets { get; } = new List<IWidget>();
        public bool RotationLock { get; set; }
        public Action<Navigator> Home { get; set; }
        public IReadOnlyList<double> Resolutions { get; } = Enumerable.Range(0, 20).Select(z => 2 * 20037508.342789244 / 256 / Math.Pow(2, z)).ToList();
    }
}

namespace Mapsui.Layers
{
    public interface ILayer
    {
    }

    public class LayerCollection : List<ILayer>
    {
        public void Add(params ILayer[] layers) => AddRange(layers);
    }

    public class TileLayer : ILayer
    {
        public Hyperlink Attribution { get; } = new Hyperlink();
    }
}

namespace Mapsui.Widgets
{
    public interface IWidget
    {
    }

    public class Hyperlink : IWidget
    {
        public bool Enabled { get; set; } = true;
    }
}

namespace Mapsui.Tiling
{
    public static class OpenStreetMap
    {
        /// <summary>
        /// This gives a layer that loads no tiles, unlike Mapsui, whose OpenStreetMap layer fetches
        /// its tiles from the OpenStreetMap servers.
        /// </summary>
        public static TileLayer CreateTileLayer() => new TileLayer();
    }
}

namespace Mapsui.Projections
{
    public static class SphericalMercator
    {
        public static (double x, double y) FromLonLat(double lon, double lat)
        {
            const double half = 20037508.34;
            return (lon * half / 180, Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) / (Math.PI / 180) * half / 180);
        }
    }
}

namespace Mapsui.Extensions
{
    public static class PointExtensions
    {
        public static MPoint ToMPoint(this (double x, double y) point) => new MPoint(point.x, point.y);
    }
}

namespace Mapsui.Utilities
{
    public static class ZoomHelperStandIn
    {
    }
}
