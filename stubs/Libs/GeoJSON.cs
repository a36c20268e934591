// Replacement for GeoJSON.Net (Polygon, MultiPolygon, LineString, Position) and GeoJSON.Net.Contrib.Wkb's
// WkbConverter: the WKB is read by NetTopologySuite and turned into these types.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.IO;
using Nts = NetTopologySuite.Geometries;

namespace GeoJSON.Net.Geometry
{
    public interface IGeometryObject
    {
    }

    public interface IPosition
    {
        double Latitude { get; }

        double Longitude { get; }
    }

    public class Position : IPosition
    {
        public Position(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class LineString : IGeometryObject
    {
        /// <summary>
        /// This stub accepts any number of positions, whereas GeoJSON.Net throws for a line string
        /// with fewer than two.
        /// </summary>
        public LineString(IEnumerable<IPosition> coordinates) => this.Coordinates = coordinates.ToList().AsReadOnly();

        public IReadOnlyCollection<IPosition> Coordinates { get; }
    }

    public class Polygon : IGeometryObject
    {
        public Polygon(IEnumerable<LineString> coordinates) => this.Coordinates = coordinates.ToList().AsReadOnly();

        public IReadOnlyCollection<LineString> Coordinates { get; }
    }

    public class MultiPolygon : IGeometryObject
    {
        public MultiPolygon(IEnumerable<Polygon> polygons) => this.Coordinates = polygons.ToList().AsReadOnly();

        public IReadOnlyCollection<Polygon> Coordinates { get; }
    }
}

namespace GeoJSON.Net.Contrib.Wkb
{
    using GeoJSON.Net.Geometry;

    public static class WkbConverter
    {
        public static IGeometryObject ToGeoJSONGeometry(byte[] wkb)
        {
            var geometry = new WKBReader().Read(wkb);
            // Only polygons and multipolygons are converted here and any other geometry throws,
            // whereas the library's converter also handles points, lines and collections.
            return geometry switch
            {
                Nts.Polygon p => ToPolygon(p),
                Nts.MultiPolygon m => new MultiPolygon(m.Geometries.Cast<Nts.Polygon>().Select(ToPolygon)),
                _ => throw new System.NotSupportedException(geometry.GeometryType),
            };
        }

        private static Polygon ToPolygon(Nts.Polygon polygon) =>
            new Polygon(new[] { polygon.ExteriorRing }.Concat(polygon.InteriorRings)
                .Select(ring => new LineString(ring.Coordinates.Select(c => (IPosition)new Position(c.Y, c.X)))));
    }
}
