/*
 * Wraps a Practice as a map cluster item whose position is built once from the practice's latitude
 * and longitude. Practice and position are written to JSON under short names, with the position
 * passed through LatLngJsonConverter, while Title and Snippet are excluded. Disposing clears only
 * those two text properties.
 */
using Android.Gms.Maps.Model;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Model;
using GoogleMapsUtils.Android.Clustering;
using Newtonsoft.Json;
using System;

namespace Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering
{
    [Serializable]
    public class ProviderClusterItem : IClusterItem, IDisposable
    {
        private readonly LatLng _position;

        /// <summary>
        /// Leaves Practice and the position unset; only the Practice constructor fills them.
        /// </summary>
        public ProviderClusterItem()
        {            
        }

        public ProviderClusterItem(Practice practice)
        {
            Practice = practice;
            _position = new LatLng(practice.Location.Latitude, practice.Location.Longitude);
        }

        [JsonProperty(PropertyName = "practice")]
        public Practice Practice { get; private set; }

        [JsonProperty(PropertyName = "pos")]
        [JsonConverter(typeof(LatLngJsonConverter))]
        public LatLng Position => _position;

        [JsonIgnore]
        public string Title { get; private set; }

        [JsonIgnore]
        public string Snippet { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Title = null;
                Snippet = null;
            }
        }

        ~ProviderClusterItem()
        {
            Dispose(false);
        }
    }
}
