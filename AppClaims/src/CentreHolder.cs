/*
 * Wraps one BravavelCentre as a PayloadHolder, so it can go wherever a payload is expected; the
 * centre is fixed at construction and exposed read-only.
 */
namespace App.Claims
{
    internal sealed class CentreHolder : PayloadHolder
    {
        private readonly Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre.BravavelCentre centre;

        public CentreHolder(Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre.BravavelCentre centre)
        {
            this.centre = centre;
        }

        public Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre.BravavelCentre Centre => centre;
    }
}
