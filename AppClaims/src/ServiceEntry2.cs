/*
 * Plain mutable pair of an integer code and a text label.
 */
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed class ServiceEntry2
    {
        public int Code { get; set; }
        public string Label { get; set; }
    }
}
