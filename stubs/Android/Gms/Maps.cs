// Stand-in for Android.Gms.Maps (Google Maps SDK): a map keeps its markers, polygons, camera, padding and
// settings in memory; nothing is drawn. Camera updates are applied at once and raise CameraMoveStarted and
// CameraChange; the visible region is worked out from the camera for a view of ViewWidth x ViewHeight pixels.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;
using Android.Runtime;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed partial class GoogleMap : Java.Lang.Object
    {
        /// <summary>
        /// Fixed size that every projection and bounds fit here is worked out for; the SDK uses the
        /// view's measured size and the padding from SetPadding, which this stub keeps but ignores.
        /// </summary>
        public const int ViewWidth = 1080;
        public const int ViewHeight = 1920;

        private readonly List<Marker> markers = new List<Marker>();
        private readonly List<Polygon> polygons = new List<Polygon>();
        private IOnMarkerClickListener markerClickListener;

        public event EventHandler<MapClickEventArgs> MapClick;

        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public event EventHandler<CameraMoveStartedEventArgs> CameraMoveStarted;

        public interface IOnMapLoadedCallback : IJavaObject
        {
            void OnMapLoaded();
        }

        public interface ICancelableCallback : IJavaObject
        {
            void OnCancel();

            void OnFinish();
        }

        public interface IOnMarkerClickListener : IJavaObject
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnInfoWindowClickListener : IJavaObject
        {
            void OnInfoWindowClick(Marker marker);
        }

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        public bool BuildingsEnabled { get; set; }

        public bool IndoorEnabled { get; private set; }

        public int[] Padding { get; private set; } = new int[4];

        public IReadOnlyList<Marker> Markers => this.markers;

        public IReadOnlyList<Polygon> Polygons => this.polygons;

        public IOnInfoWindowClickListener InfoWindowClickListener { get; private set; }

        public Projection Projection => new Projection(this);

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            this.markers.Add(marker);
            return marker;
        }

        public Polygon AddPolygon(PolygonOptions options)
        {
            var polygon = new Polygon(this, options);
            this.polygons.Add(polygon);
            return polygon;
        }

        public void Clear()
        {
            this.markers.Clear();
            this.polygons.Clear();
        }

        public void MoveCamera(CameraUpdate update) => this.Move(update, OnCameraMoveStartedListener.ReasonDeveloperAnimation);

        /// <summary>
        /// Applies the update at once and reports ReasonApiAnimation; the SDK animates over time
        /// and reports moves started by the app as ReasonDeveloperAnimation.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => this.Move(update, OnCameraMoveStartedListener.ReasonApiAnimation);

        /// <summary>
        /// The duration is ignored and OnFinish runs before this returns, whereas the SDK calls
        /// OnFinish or OnCancel only once the animation ends.
        /// </summary>
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            this.AnimateCamera(update);
            callback?.OnFinish();
        }

        public void StopAnimation()
        {
        }

        public bool SetIndoorEnabled(bool enabled)
        {
            this.IndoorEnabled = enabled;
            return true;
        }

        public void SetPadding(int left, int top, int right, int bottom) => this.Padding = new[] { left, top, right, bottom };

        public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback)
        {
            if (callback != null)
            {
                Microsoft.Maui.ApplicationModel.MainThread.Post(callback.OnMapLoaded);
            }
        }

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => this.markerClickListener = listener;

        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => this.InfoWindowClickListener = listener;

        /// <summary>
        /// ClickMarker and ClickMap have no SDK counterpart; they stand in for a tap. With no
        /// listener this returns false, and, unlike the SDK, a declined click never centres the
        /// camera or opens an info window.
        /// </summary>
        public bool ClickMarker(Marker marker) => this.markerClickListener?.OnMarkerClick(marker) ?? false;

        public void ClickMap(LatLng point) => this.MapClick?.Invoke(this, new MapClickEventArgs(point));

        internal void Remove(Marker marker) => this.markers.Remove(marker);

        internal void Remove(Polygon polygon) => this.polygons.Remove(polygon);

        private void Move(CameraUpdate update, int reason)
        {
            this.CameraMoveStarted?.Invoke(this, new CameraMoveStartedEventArgs(reason));
            this.CameraPosition = update.Apply(this.CameraPosition);
            this.CameraChange?.Invoke(this, new CameraChangeEventArgs(this.CameraPosition));
        }

        public static class OnCameraMoveStartedListener
        {
            public const int ReasonGesture = 1;
            public const int ReasonApiAnimation = 2;
            public const int ReasonDeveloperAnimation = 3;
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) => this.Point = point;

            public LatLng Point { get; }
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) => this.Position = position;

            public CameraPosition Position { get; }
        }

        public class CameraMoveStartedEventArgs : EventArgs
        {
            public CameraMoveStartedEventArgs(int reason) => this.Reason = reason;

            public int Reason { get; }
        }
    }

    public sealed partial class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool ZoomControlsEnabled { get; set; }

        public bool CompassEnabled { get; set; } = true;

        public bool MapToolbarEnabled { get; set; } = true;

        public bool ScrollGesturesEnabled { get; set; } = true;

        public bool ZoomGesturesEnabled { get; set; } = true;

        public bool TiltGesturesEnabled { get; set; } = true;

        public bool RotateGesturesEnabled { get; set; } = true;

        public void SetAllGesturesEnabled(bool enabled) =>
            this.ScrollGesturesEnabled = this.ZoomGesturesEnabled = this.TiltGesturesEnabled = this.RotateGesturesEnabled = enabled;
    }

    public sealed partial class Projection : Java.Lang.Object
    {
        internal Projection(GoogleMap map)
        {
            var camera = map.CameraPosition;
            // Flat approximation, not the SDK's projection: at zoom 2 a pixel spans 360/1024 ≈
            // 0.35°, so half of 1080 px exceeds 180° and the box covers the world; at zoom 10 and
            // latitude 0 it spans about ±0.74° of longitude and ±1.32° of latitude. Tilt and
            // bearing are ignored.
            double degreesPerPixel = 360.0 / (256 * Math.Pow(2, camera.Zoom));
            double halfWidth = Math.Min(180, GoogleMap.ViewWidth / 2.0 * degreesPerPixel);
            double halfHeight = Math.Min(85, GoogleMap.ViewHeight / 2.0 * degreesPerPixel * Math.Cos(camera.Target.Latitude * Math.PI / 180));
            double south = Math.Max(-85, camera.Target.Latitude - halfHeight);
            double north = Math.Min(85, camera.Target.Latitude + halfHeight);
            double west = camera.Target.Longitude - halfWidth;
            double east = camera.Target.Longitude + halfWidth;
            this.VisibleRegion = new VisibleRegion(
                new LatLng(south, west), new LatLng(south, east), new LatLng(north, west), new LatLng(north, east), new LatLngBounds(new LatLng(south, west), new LatLng(north, east)));
        }

        public VisibleRegion VisibleRegion { get; }
    }

    public sealed partial class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) => this.Apply = apply;

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(_ => position);

        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(c => new CameraPosition(latLng, c.Zoom, c.Tilt, c.Bearing));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom, c.Tilt, c.Bearing));

        public static CameraUpdate ZoomIn() => new CameraUpdate(c => new CameraPosition(c.Target, c.Zoom + 1, c.Tilt, c.Bearing));

        public static CameraUpdate ZoomOut() => new CameraUpdate(c => new CameraPosition(c.Target, Math.Max(2, c.Zoom - 1), c.Tilt, c.Bearing));

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) =>
            new CameraUpdate(c =>
            {
                double width = Math.Max(1e-6, bounds.Northeast.Longitude - bounds.Southwest.Longitude);
                double height = Math.Max(1e-6, bounds.Northeast.Latitude - bounds.Southwest.Latitude);
                // With padding 0, a box 1° wide and 1° high gives log2(1080·360/256) ≈ 10.57 and
                // log2(1920·360/256) ≈ 11.40, so the zoom is 10.57. The current tilt and bearing
                // are kept, whereas the SDK's bounds update sets both to 0.
                double zoomX = Math.Log2((GoogleMap.ViewWidth - (2 * padding)) * 360.0 / (256 * width));
                double zoomY = Math.Log2((GoogleMap.ViewHeight - (2 * padding)) * 360.0 / (256 * height));
                return new CameraPosition(bounds.Center, (float)Math.Clamp(Math.Min(zoomX, zoomY), 2, 21), c.Tilt, c.Bearing);
            });
    }

    [Register("com/google/android/gms/maps/SupportMapFragment", DoNotGenerateAcw = true)]
    public partial class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        private GoogleMap map;

        public SupportMapFragment() { }
        protected SupportMapFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static SupportMapFragment NewInstance() => new SupportMapFragment();

        /// <summary>The map once GetMapAsync has been asked for it (the device shows its camera and markers).</summary>
        public GoogleMap Map => this.map;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) =>
            new Android.Widget.FrameLayout(container?.Context ?? inflater?.Context);

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            this.map ??= new GoogleMap();
            Microsoft.Maui.ApplicationModel.MainThread.Post(() => callback.OnMapReady(this.map));
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed partial class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            this.Latitude = Math.Clamp(latitude, -90, 90);
            this.Longitude = longitude >= -180 && longitude < 180 ? longitude : ((((longitude - 180) % 360) + 360) % 360) - 180;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override bool Equals(object obj) => obj is LatLng other && other.Latitude == this.Latitude && other.Longitude == this.Longitude;

        public override int GetHashCode() => HashCode.Combine(this.Latitude, this.Longitude);

        public override string ToString() => FormattableString.Invariant($"lat/lng: ({this.Latitude},{this.Longitude})");
    }

    public sealed partial class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            this.Southwest = southwest;
            this.Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        public LatLng Center => new LatLng((this.Southwest.Latitude + this.Northeast.Latitude) / 2, (this.Southwest.Longitude + this.Northeast.Longitude) / 2);

        /// <summary>
        /// Plain box test: unlike the SDK, bounds whose southwest longitude lies east of the
        /// northeast one (spanning 180°) contain no point here.
        /// </summary>
        public bool Contains(LatLng point) =>
            point != null
            && point.Latitude >= this.Southwest.Latitude && point.Latitude <= this.Northeast.Latitude
            && point.Longitude >= this.Southwest.Longitude && point.Longitude <= this.Northeast.Longitude;

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                this.points.Add(point);
                return this;
            }

            /// <summary>
            /// Throws InvalidOperationException where the SDK throws IllegalStateException, and
            /// takes plain minimum and maximum longitudes instead of choosing the narrower span
            /// across 180°.
            /// </summary>
            public LatLngBounds Build()
            {
                if (this.points.Count == 0)
                {
                    throw new InvalidOperationException("no included points");
                }

                return new LatLngBounds(
                    new LatLng(this.points.Min(p => p.Latitude), this.points.Min(p => p.Longitude)),
                    new LatLng(this.points.Max(p => p.Latitude), this.points.Max(p => p.Longitude)));
            }
        }
    }

    public sealed partial class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            this.Target = target;
            this.Zoom = zoom;
            this.Tilt = tilt;
            this.Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public static CameraPosition FromLatLngZoom(LatLng target, float zoom) => new CameraPosition(target, zoom, 0, 0);
    }

    public sealed partial class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds)
        {
            this.NearLeft = nearLeft;
            this.NearRight = nearRight;
            this.FarLeft = farLeft;
            this.FarRight = farRight;
            this.LatLngBounds = latLngBounds;
        }

        public LatLng NearLeft { get; }

        public LatLng NearRight { get; }

        public LatLng FarLeft { get; }

        public LatLng FarRight { get; }

        public LatLngBounds LatLngBounds { get; }
    }

    public sealed partial class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string source) => this.Source = source;

        public string Source { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor("resource:" + resourceId);

        /// <summary>
        /// The bitmap is ignored; descriptors differ only by the text in Source, and that property
        /// has no SDK counterpart.
        /// </summary>
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor("bitmap");

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor("default");
    }

    public sealed partial class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public float AnchorU { get; private set; } = 0.5f;

        public float AnchorV { get; private set; } = 1f;

        public MarkerOptions SetPosition(LatLng position)
        {
            this.Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            this.Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            this.Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            this.Icon = icon;
            return this;
        }

        public MarkerOptions Anchor(float u, float v)
        {
            this.AnchorU = u;
            this.AnchorV = v;
            return this;
        }
    }

    public sealed partial class Marker : Java.Lang.Object
    {
        private static int nextId;
        private readonly GoogleMap map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            this.map = map;
            this.Id = "m" + System.Threading.Interlocked.Increment(ref nextId);
            // The anchor from the options is not carried over, unlike the SDK marker, which keeps
            // it.
            this.Position = options.Position;
            this.Title = options.Title;
            this.Snippet = options.Snippet;
            this.Icon = options.Icon;
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public BitmapDescriptor Icon { get; private set; }

        public bool Visible { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public void SetIcon(BitmapDescriptor icon) => this.Icon = icon;

        public void Remove() => this.map.Remove(this);
    }

    public sealed partial class PolygonOptions : Java.Lang.Object
    {
        public List<LatLng> Points { get; } = new List<LatLng>();

        /// <summary>
        /// Defaults to 0 (transparent), whereas the SDK's default stroke is opaque black.
        /// </summary>
        public int StrokeColor { get; private set; }

        public float StrokeWidth { get; private set; } = 10;

        public int FillColor { get; private set; }

        public PolygonOptions Add(LatLng point)
        {
            this.Points.Add(point);
            return this;
        }

        public PolygonOptions InvokeStrokeColor(int color)
        {
            this.StrokeColor = color;
            return this;
        }

        public PolygonOptions InvokeStrokeWidth(float width)
        {
            this.StrokeWidth = width;
            return this;
        }

        public PolygonOptions InvokeFillColor(int color)
        {
            this.FillColor = color;
            return this;
        }
    }

    public sealed partial class Polygon : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Polygon(GoogleMap map, PolygonOptions options)
        {
            this.map = map;
            this.Points = options.Points.ToList();
            this.StrokeColor = options.StrokeColor;
            this.StrokeWidth = options.StrokeWidth;
            this.FillColor = options.FillColor;
        }

        public IList<LatLng> Points { get; set; }

        public int StrokeColor { get; set; }

        public float StrokeWidth { get; set; }

        public int FillColor { get; set; }

        public void Remove() => this.map.Remove(this);
    }
}
