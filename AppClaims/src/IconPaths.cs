/*
 * Builds three closed polygon outlines as Android Path objects, all built around one circle of
 * radius 38.5 centred at (38.5, 41) in the units passed to DensityExtensions.ToPixels. One method
 * traces that full circle; the other two trace half of it joined to a rectangle that reaches 14.5
 * units past the circle on the flat side, one bulging right and one bulging left, and the second
 * is the exact mirror of the first about x = 38.5. Every curve is approximated by straight LineTo
 * segments whose vertices lie on the circle, and every coordinate goes through ToPixels when the
 * method runs. The methods share no state, each returns a new Path, and they may be called in any
 * order.
 */
using Android.Graphics;
using App.Claims;

namespace App.Claims {
    /// <summary>
    /// Holds no fields and caches nothing, so each factory rebuilds its outline from literals and
    /// repeats every ToPixels conversion on every call; a caller that draws repeatedly pays that
    /// cost each time unless it keeps the returned Path.
    /// </summary>
    public static class IconPaths {
        /// <summary>
        /// Traces a flat-left, round-right outline: with y growing downward, as on an untransformed
        /// canvas, it runs clockwise: top edge rightward, right half of the circle downward, bottom
        /// edge leftward, left edge upward, then Close. In input units it spans x from -14.499765
        /// to 76.97175 and y from 2.5 to 79.5, so part of it lies at negative x and is drawn left
        /// of the canvas origin unless the caller translates first.
        /// </summary>
        internal static Android.Graphics.Path CreateLeftOpenRingPath() {
            // No SetFillType call follows, so the path keeps Android's default non-zero winding
            // fill.
            Android.Graphics.Path path = new Android.Graphics.Path();
            // The start sits one step right of the top-left corner: the corner is at x =
            // -14.499765 and -14.499765 + 1.892849 = -12.606916. That corner is only reached at
            // the end of the left edge, and Close supplies the last top-edge segment. Negative x
            // values come from negating what ToPixels returns, not from passing a negative number
            // in.
            path.MoveTo(-DensityExtensions.ToPixels(12.606916f), DensityExtensions.ToPixels(2.5f));
            // The top edge is split into 27 equal steps from -12.606916 to 38.5: 51.106916 / 27 =
            // 1.892849, so the next x is -12.606916 + 1.892849 = -10.714067. These points are
            // collinear and add no visible corner; moving any of them off y = 2.5 would put a kink
            // in the top edge.
            path.LineTo(-DensityExtensions.ToPixels(10.714067f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(-DensityExtensions.ToPixels(8.8212185f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(-DensityExtensions.ToPixels(6.92837f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(-DensityExtensions.ToPixels(5.0355215f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(-DensityExtensions.ToPixels(3.1426725f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(-DensityExtensions.ToPixels(1.2498238f), DensityExtensions.ToPixels(2.5f));
            // Here x crosses zero: -1.2498238 + 1.892849 = 0.6430252, stored as 0.6430249. Only
            // the points left of the origin carry the leading minus, so a point moved across zero
            // needs its sign handled by hand.
            path.LineTo(DensityExtensions.ToPixels(0.6430249f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(2.5358737f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(4.4287224f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(6.3215714f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(8.21442f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(10.107268f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(12.000117f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(13.892966f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(15.785815f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(17.678663f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(19.571512f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(21.464361f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(23.35721f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(25.25006f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(27.142908f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(29.035757f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(30.928604f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(32.821453f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(34.714302f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(36.60715f), DensityExtensions.ToPixels(2.5f));
            // (38.5, 2.5) is the top of the circle, where the straight edge hands over to the arc;
            // the circle method passes through the same vertex, so the two outlines meet exactly
            // there.
            path.LineTo(DensityExtensions.ToPixels(38.5f), DensityExtensions.ToPixels(2.5f));
            // The right half of the circle is walked in 41 equal steps of 180/41 ≈ 4.39 degrees.
            // Worked first step: x = 38.5 + 38.5·sin(4.39°) ≈ 38.5 + 2.947 = 41.447, y = 41 −
            // 38.5·cos(4.39°) ≈ 41 − 38.387 = 2.613.
            path.LineTo(DensityExtensions.ToPixels(41.447147f), DensityExtensions.ToPixels(2.6129665f));
            path.LineTo(DensityExtensions.ToPixels(44.377f), DensityExtensions.ToPixels(2.9512036f));
            path.LineTo(DensityExtensions.ToPixels(47.27236f), DensityExtensions.ToPixels(3.512726f));
            path.LineTo(DensityExtensions.ToPixels(50.11624f), DensityExtensions.ToPixels(4.294239f));
            path.LineTo(DensityExtensions.ToPixels(52.891956f), DensityExtensions.ToPixels(5.291156f));
            path.LineTo(DensityExtensions.ToPixels(55.583214f), DensityExtensions.ToPixels(6.497626f));
            path.LineTo(DensityExtensions.ToPixels(58.17422f), DensityExtensions.ToPixels(7.90657f));
            path.LineTo(DensityExtensions.ToPixels(60.64977f), DensityExtensions.ToPixels(9.50972f));
            // Each y on this upper quarter pairs with a y on the lower quarter that sums to 82,
            // twice the centre height, e.g. 11.297667 + 70.70233 = 82, so the arc is symmetric
            // about y = 41.
            path.LineTo(DensityExtensions.ToPixels(62.995335f), DensityExtensions.ToPixels(11.297667f));
            path.LineTo(DensityExtensions.ToPixels(65.19715f), DensityExtensions.ToPixels(13.259918f));
            path.LineTo(DensityExtensions.ToPixels(67.2423f), DensityExtensions.ToPixels(15.38496f));
            path.LineTo(DensityExtensions.ToPixels(69.118774f), DensityExtensions.ToPixels(17.660322f));
            path.LineTo(DensityExtensions.ToPixels(70.81557f), DensityExtensions.ToPixels(20.072649f));
            path.LineTo(DensityExtensions.ToPixels(72.32272f), DensityExtensions.ToPixels(22.607786f));
            path.LineTo(DensityExtensions.ToPixels(73.631386f), DensityExtensions.ToPixels(25.250858f));
            path.LineTo(DensityExtensions.ToPixels(74.733894f), DensityExtensions.ToPixels(27.986351f));
            path.LineTo(DensityExtensions.ToPixels(75.62376f), DensityExtensions.ToPixels(30.798212f));
            path.LineTo(DensityExtensions.ToPixels(76.29577f), DensityExtensions.ToPixels(33.66994f));
            path.LineTo(DensityExtensions.ToPixels(76.74598f), DensityExtensions.ToPixels(36.584686f));
            // Because 41 steps is odd, no vertex lands on the rightmost point (77, 41); the two
            // nearest straddle it at y 39.525345 and 42.474655, whose mean is 41. The outline
            // therefore reaches only x = 76.97175, and each chord dips inside the true circle by
            // at most 38.5·(1 − cos 2.195°) ≈ 0.028 units.
            path.LineTo(DensityExtensions.ToPixels(76.97175f), DensityExtensions.ToPixels(39.525345f));
            // The lower quarter reuses the upper quarter's x values in reverse order with y
            // reflected as 82 − y, e.g. 82 − 39.525345 = 42.474655.
            path.LineTo(DensityExtensions.ToPixels(76.97175f), DensityExtensions.ToPixels(42.474655f));
            path.LineTo(DensityExtensions.ToPixels(76.74598f), DensityExtensions.ToPixels(45.415314f));
            path.LineTo(DensityExtensions.ToPixels(76.29577f), DensityExtensions.ToPixels(48.33006f));
            path.LineTo(DensityExtensions.ToPixels(75.62376f), DensityExtensions.ToPixels(51.201786f));
            path.LineTo(DensityExtensions.ToPixels(74.733894f), DensityExtensions.ToPixels(54.01365f));
            path.LineTo(DensityExtensions.ToPixels(73.631386f), DensityExtensions.ToPixels(56.74914f));
            path.LineTo(DensityExtensions.ToPixels(72.32272f), DensityExtensions.ToPixels(59.392212f));
            path.LineTo(DensityExtensions.ToPixels(70.81557f), DensityExtensions.ToPixels(61.92735f));
            path.LineTo(DensityExtensions.ToPixels(69.118774f), DensityExtensions.ToPixels(64.339676f));
            path.LineTo(DensityExtensions.ToPixels(67.2423f), DensityExtensions.ToPixels(66.615036f));
            path.LineTo(DensityExtensions.ToPixels(65.19715f), DensityExtensions.ToPixels(68.74008f));
            path.LineTo(DensityExtensions.ToPixels(62.995335f), DensityExtensions.ToPixels(70.70233f));
            path.LineTo(DensityExtensions.ToPixels(60.64977f), DensityExtensions.ToPixels(72.49028f));
            path.LineTo(DensityExtensions.ToPixels(58.17422f), DensityExtensions.ToPixels(74.09343f));
            path.LineTo(DensityExtensions.ToPixels(55.583214f), DensityExtensions.ToPixels(75.50237f));
            path.LineTo(DensityExtensions.ToPixels(52.891956f), DensityExtensions.ToPixels(76.70885f));
            path.LineTo(DensityExtensions.ToPixels(50.11624f), DensityExtensions.ToPixels(77.705765f));
            path.LineTo(DensityExtensions.ToPixels(47.27236f), DensityExtensions.ToPixels(78.487274f));
            path.LineTo(DensityExtensions.ToPixels(44.377f), DensityExtensions.ToPixels(79.0488f));
            path.LineTo(DensityExtensions.ToPixels(41.447147f), DensityExtensions.ToPixels(79.38703f));
            // (38.5, 79.5) is the bottom of the circle, where the arc ends and the bottom edge
            // starts back leftward.
            path.LineTo(DensityExtensions.ToPixels(38.5f), DensityExtensions.ToPixels(79.5f));
            // The bottom edge runs in 28 steps from 38.5 to -14.499765: 52.999765 / 28 = 1.892849,
            // the same spacing as the top, so both edges share x values. The bottom has one more
            // vertex because the top began one step in from the corner.
            path.LineTo(DensityExtensions.ToPixels(36.60715f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(34.714302f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(32.821453f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(30.928604f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(29.035757f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(27.142908f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(25.25006f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(23.35721f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(21.464361f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(19.571512f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(17.678663f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(15.785815f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(13.892966f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(12.000117f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(10.107268f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(8.21442f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(6.3215714f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(4.4287224f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(2.5358737f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(0.6430249f), DensityExtensions.ToPixels(79.5f));
            // Second zero crossing, going leftward this time; the leading minus returns from here
            // to the corner.
            path.LineTo(-DensityExtensions.ToPixels(1.2498238f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(-DensityExtensions.ToPixels(3.1426725f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(-DensityExtensions.ToPixels(5.0355215f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(-DensityExtensions.ToPixels(6.92837f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(-DensityExtensions.ToPixels(8.8212185f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(-DensityExtensions.ToPixels(10.714067f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(-DensityExtensions.ToPixels(12.606916f), DensityExtensions.ToPixels(79.5f));
            // (-14.499765, 79.5) is the bottom-left corner, where the outline turns to run
            // straight up.
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(79.5f));
            // The left edge climbs in 19 steps of 77/19 ≈ 4.052632: 79.5 − 4.052632 = 75.447368,
            // stored as 75.447365. Like the top and bottom edges, these points are collinear and
            // add no visible corner.
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(75.447365f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(71.39474f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(67.3421f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(63.289474f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(59.236843f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(55.18421f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(51.13158f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(47.07895f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(43.026318f));
            // The vertical run passes y = 41 between 43.026318 and 38.973682, whose mean is 41, so
            // no vertex sits level with the circle's centre.
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(38.973682f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(34.92105f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(30.868422f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(26.81579f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(22.763159f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(18.710526f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(14.657895f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(10.605263f));
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(6.5526314f));
            // (-14.499765, 2.5) is the top-left corner; no LineTo goes back to the start point.
            path.LineTo(-DensityExtensions.ToPixels(14.499765f), DensityExtensions.ToPixels(2.5f));
            // Close adds the closing segment from the corner to (-12.606916, 2.5). A fill would
            // treat the contour as closed either way, but a stroke without Close would leave that
            // segment out and draw no join at the start.
            path.Close();
            return path;
        }
        /// <summary>
        /// Traces the full circle centred (38.5, 41), radius 38.5, as 116 straight segments with
        /// uneven spacing: 28 over the upper-left 45 degrees, 41 over the right 180 degrees, 28
        /// over the lower-left 45 degrees and 19 over the remaining left 90 degrees. It runs
        /// clockwise with y downward and spans x from 0.0328883 to 76.97175 and y from 2.5 to 79.5.
        /// </summary>
        internal static Android.Graphics.Path CreateInnerCirclePath() {
            // No fill type is set, so the default non-zero winding rule applies.
            Android.Graphics.Path path = new Android.Graphics.Path();
            // The start lies on the circle but off any axis: dx = −26.449 and dy = −27.976 from
            // the centre give √(699.6 + 782.7) ≈ 38.50. It is one step past the upper-left
            // 45-degree point, which is the last vertex before Close.
            path.MoveTo(DensityExtensions.ToPixels(12.050618f), DensityExtensions.ToPixels(13.023578f));
            // The upper-left arc uses 28 steps over 45 degrees, 45/28 ≈ 1.607 degrees each, finer
            // than the rest. Worked check on its last step before the top: x = 38.5 −
            // 38.5·sin(1.607°) ≈ 38.5 − 1.080 = 37.420 and y = 41 − 38.5·cos(1.607°) ≈ 2.515,
            // matching (37.42022, 2.5151448).
            path.LineTo(DensityExtensions.ToPixels(12.845656f), DensityExtensions.ToPixels(12.292777f));
            path.LineTo(DensityExtensions.ToPixels(13.660878f), DensityExtensions.ToPixels(11.584561f));
            path.LineTo(DensityExtensions.ToPixels(14.495643f), DensityExtensions.ToPixels(10.8994875f));
            path.LineTo(DensityExtensions.ToPixels(15.349292f), DensityExtensions.ToPixels(10.238096f));
            path.LineTo(DensityExtensions.ToPixels(16.221155f), DensityExtensions.ToPixels(9.600906f));
            path.LineTo(DensityExtensions.ToPixels(17.110546f), DensityExtensions.ToPixels(8.98842f));
            path.LineTo(DensityExtensions.ToPixels(18.016766f), DensityExtensions.ToPixels(8.401118f));
            path.LineTo(DensityExtensions.ToPixels(18.939098f), DensityExtensions.ToPixels(7.8394637f));
            path.LineTo(DensityExtensions.ToPixels(19.876823f), DensityExtensions.ToPixels(7.3038983f));
            path.LineTo(DensityExtensions.ToPixels(20.829199f), DensityExtensions.ToPixels(6.794843f));
            path.LineTo(DensityExtensions.ToPixels(21.795477f), DensityExtensions.ToPixels(6.3126984f));
            path.LineTo(DensityExtensions.ToPixels(22.774897f), DensityExtensions.ToPixels(5.8578444f));
            path.LineTo(DensityExtensions.ToPixels(23.766687f), DensityExtensions.ToPixels(5.430638f));
            path.LineTo(DensityExtensions.ToPixels(24.770071f), DensityExtensions.ToPixels(5.031416f));
            path.LineTo(DensityExtensions.ToPixels(25.784256f), DensityExtensions.ToPixels(4.660492f));
            path.LineTo(DensityExtensions.ToPixels(26.808445f), DensityExtensions.ToPixels(4.3181577f));
            path.LineTo(DensityExtensions.ToPixels(27.841833f), DensityExtensions.ToPixels(4.004683f));
            path.LineTo(DensityExtensions.ToPixels(28.883606f), DensityExtensions.ToPixels(3.7203145f));
            path.LineTo(DensityExtensions.ToPixels(29.932943f), DensityExtensions.ToPixels(3.4652753f));
            path.LineTo(DensityExtensions.ToPixels(30.989023f), DensityExtensions.ToPixels(3.2397666f));
            path.LineTo(DensityExtensions.ToPixels(32.05101f), DensityExtensions.ToPixels(3.0439658f));
            path.LineTo(DensityExtensions.ToPixels(33.118073f), DensityExtensions.ToPixels(2.8780267f));
            path.LineTo(DensityExtensions.ToPixels(34.18937f), DensityExtensions.ToPixels(2.74208f));
            path.LineTo(DensityExtensions.ToPixels(35.264053f), DensityExtensions.ToPixels(2.6362324f));
            path.LineTo(DensityExtensions.ToPixels(36.34129f), DensityExtensions.ToPixels(2.5605676f));
            path.LineTo(DensityExtensions.ToPixels(37.42022f), DensityExtensions.ToPixels(2.5151448f));
            // Top of the circle at (38.5, 2.5), the same vertex where both other outlines switch
            // from straight edge to arc.
            path.LineTo(DensityExtensions.ToPixels(38.5f), DensityExtensions.ToPixels(2.5f));
            // From here to the bottom the vertices are the same numbers as the arc in
            // CreateLeftOpenRingPath, so those two outlines coincide on the right; editing one arc
            // without the other makes them drift apart.
            path.LineTo(DensityExtensions.ToPixels(41.447147f), DensityExtensions.ToPixels(2.6129665f));
            path.LineTo(DensityExtensions.ToPixels(44.377f), DensityExtensions.ToPixels(2.9512036f));
            path.LineTo(DensityExtensions.ToPixels(47.27236f), DensityExtensions.ToPixels(3.512726f));
            path.LineTo(DensityExtensions.ToPixels(50.11624f), DensityExtensions.ToPixels(4.294239f));
            path.LineTo(DensityExtensions.ToPixels(52.891956f), DensityExtensions.ToPixels(5.291156f));
            path.LineTo(DensityExtensions.ToPixels(55.583214f), DensityExtensions.ToPixels(6.497626f));
            path.LineTo(DensityExtensions.ToPixels(58.17422f), DensityExtensions.ToPixels(7.90657f));
            path.LineTo(DensityExtensions.ToPixels(60.64977f), DensityExtensions.ToPixels(9.50972f));
            path.LineTo(DensityExtensions.ToPixels(62.995335f), DensityExtensions.ToPixels(11.297667f));
            path.LineTo(DensityExtensions.ToPixels(65.19715f), DensityExtensions.ToPixels(13.259918f));
            path.LineTo(DensityExtensions.ToPixels(67.2423f), DensityExtensions.ToPixels(15.38496f));
            path.LineTo(DensityExtensions.ToPixels(69.118774f), DensityExtensions.ToPixels(17.660322f));
            path.LineTo(DensityExtensions.ToPixels(70.81557f), DensityExtensions.ToPixels(20.072649f));
            path.LineTo(DensityExtensions.ToPixels(72.32272f), DensityExtensions.ToPixels(22.607786f));
            path.LineTo(DensityExtensions.ToPixels(73.631386f), DensityExtensions.ToPixels(25.250858f));
            path.LineTo(DensityExtensions.ToPixels(74.733894f), DensityExtensions.ToPixels(27.986351f));
            path.LineTo(DensityExtensions.ToPixels(75.62376f), DensityExtensions.ToPixels(30.798212f));
            path.LineTo(DensityExtensions.ToPixels(76.29577f), DensityExtensions.ToPixels(33.66994f));
            path.LineTo(DensityExtensions.ToPixels(76.74598f), DensityExtensions.ToPixels(36.584686f));
            // As in the other right-hand arc, the odd step count leaves no vertex at (77, 41); the
            // nearest pair averages to y = 41.
            path.LineTo(DensityExtensions.ToPixels(76.97175f), DensityExtensions.ToPixels(39.525345f));
            path.LineTo(DensityExtensions.ToPixels(76.97175f), DensityExtensions.ToPixels(42.474655f));
            path.LineTo(DensityExtensions.ToPixels(76.74598f), DensityExtensions.ToPixels(45.415314f));
            path.LineTo(DensityExtensions.ToPixels(76.29577f), DensityExtensions.ToPixels(48.33006f));
            path.LineTo(DensityExtensions.ToPixels(75.62376f), DensityExtensions.ToPixels(51.201786f));
            path.LineTo(DensityExtensions.ToPixels(74.733894f), DensityExtensions.ToPixels(54.01365f));
            path.LineTo(DensityExtensions.ToPixels(73.631386f), DensityExtensions.ToPixels(56.74914f));
            path.LineTo(DensityExtensions.ToPixels(72.32272f), DensityExtensions.ToPixels(59.392212f));
            path.LineTo(DensityExtensions.ToPixels(70.81557f), DensityExtensions.ToPixels(61.92735f));
            path.LineTo(DensityExtensions.ToPixels(69.118774f), DensityExtensions.ToPixels(64.339676f));
            path.LineTo(DensityExtensions.ToPixels(67.2423f), DensityExtensions.ToPixels(66.615036f));
            path.LineTo(DensityExtensions.ToPixels(65.19715f), DensityExtensions.ToPixels(68.74008f));
            path.LineTo(DensityExtensions.ToPixels(62.995335f), DensityExtensions.ToPixels(70.70233f));
            path.LineTo(DensityExtensions.ToPixels(60.64977f), DensityExtensions.ToPixels(72.49028f));
            path.LineTo(DensityExtensions.ToPixels(58.17422f), DensityExtensions.ToPixels(74.09343f));
            path.LineTo(DensityExtensions.ToPixels(55.583214f), DensityExtensions.ToPixels(75.50237f));
            path.LineTo(DensityExtensions.ToPixels(52.891956f), DensityExtensions.ToPixels(76.70885f));
            path.LineTo(DensityExtensions.ToPixels(50.11624f), DensityExtensions.ToPixels(77.705765f));
            path.LineTo(DensityExtensions.ToPixels(47.27236f), DensityExtensions.ToPixels(78.487274f));
            path.LineTo(DensityExtensions.ToPixels(44.377f), DensityExtensions.ToPixels(79.0488f));
            path.LineTo(DensityExtensions.ToPixels(41.447147f), DensityExtensions.ToPixels(79.38703f));
            // Bottom of the circle at (38.5, 79.5); the arc continues instead of turning onto a
            // straight edge.
            path.LineTo(DensityExtensions.ToPixels(38.5f), DensityExtensions.ToPixels(79.5f));
            // The lower-left 45 degrees mirror the upper-left arc about y = 41 with the same
            // 1.607-degree steps: 82 − 2.5151448 = 79.4848552, stored as 79.484856.
            path.LineTo(DensityExtensions.ToPixels(37.42022f), DensityExtensions.ToPixels(79.484856f));
            path.LineTo(DensityExtensions.ToPixels(36.34129f), DensityExtensions.ToPixels(79.43943f));
            path.LineTo(DensityExtensions.ToPixels(35.264053f), DensityExtensions.ToPixels(79.36377f));
            path.LineTo(DensityExtensions.ToPixels(34.18937f), DensityExtensions.ToPixels(79.25792f));
            path.LineTo(DensityExtensions.ToPixels(33.118073f), DensityExtensions.ToPixels(79.12197f));
            path.LineTo(DensityExtensions.ToPixels(32.05101f), DensityExtensions.ToPixels(78.95603f));
            path.LineTo(DensityExtensions.ToPixels(30.989023f), DensityExtensions.ToPixels(78.76023f));
            path.LineTo(DensityExtensions.ToPixels(29.932943f), DensityExtensions.ToPixels(78.53472f));
            path.LineTo(DensityExtensions.ToPixels(28.883606f), DensityExtensions.ToPixels(78.279686f));
            path.LineTo(DensityExtensions.ToPixels(27.841833f), DensityExtensions.ToPixels(77.995316f));
            path.LineTo(DensityExtensions.ToPixels(26.808445f), DensityExtensions.ToPixels(77.68184f));
            path.LineTo(DensityExtensions.ToPixels(25.784256f), DensityExtensions.ToPixels(77.33951f));
            path.LineTo(DensityExtensions.ToPixels(24.770071f), DensityExtensions.ToPixels(76.96858f));
            path.LineTo(DensityExtensions.ToPixels(23.766687f), DensityExtensions.ToPixels(76.56936f));
            path.LineTo(DensityExtensions.ToPixels(22.774897f), DensityExtensions.ToPixels(76.14216f));
            path.LineTo(DensityExtensions.ToPixels(21.795477f), DensityExtensions.ToPixels(75.6873f));
            path.LineTo(DensityExtensions.ToPixels(20.829199f), DensityExtensions.ToPixels(75.205154f));
            path.LineTo(DensityExtensions.ToPixels(19.876823f), DensityExtensions.ToPixels(74.6961f));
            path.LineTo(DensityExtensions.ToPixels(18.939098f), DensityExtensions.ToPixels(74.16054f));
            path.LineTo(DensityExtensions.ToPixels(18.016766f), DensityExtensions.ToPixels(73.598885f));
            path.LineTo(DensityExtensions.ToPixels(17.110546f), DensityExtensions.ToPixels(73.01158f));
            path.LineTo(DensityExtensions.ToPixels(16.221155f), DensityExtensions.ToPixels(72.39909f));
            path.LineTo(DensityExtensions.ToPixels(15.349292f), DensityExtensions.ToPixels(71.7619f));
            path.LineTo(DensityExtensions.ToPixels(14.495643f), DensityExtensions.ToPixels(71.10051f));
            path.LineTo(DensityExtensions.ToPixels(13.660878f), DensityExtensions.ToPixels(70.415436f));
            path.LineTo(DensityExtensions.ToPixels(12.845656f), DensityExtensions.ToPixels(69.70722f));
            path.LineTo(DensityExtensions.ToPixels(12.050618f), DensityExtensions.ToPixels(68.976425f));
            // (11.276389, 68.22361) is the lower-left 45-degree point: dx = −27.2236 and dy =
            // +27.2236, each 38.5/√2. Past it the step size jumps to the coarser left run.
            path.LineTo(DensityExtensions.ToPixels(11.276389f), DensityExtensions.ToPixels(68.22361f));
            // The left quarter spans 90 degrees in 19 steps of 90/19 ≈ 4.737 degrees, coarser than
            // both the upper-left arc and the right half.
            path.LineTo(DensityExtensions.ToPixels(9.1212635f), DensityExtensions.ToPixels(65.88252f));
            path.LineTo(DensityExtensions.ToPixels(7.1668243f), DensityExtensions.ToPixels(63.371456f));
            path.LineTo(DensityExtensions.ToPixels(5.4264226f), DensityExtensions.ToPixels(60.707573f));
            path.LineTo(DensityExtensions.ToPixels(3.9119473f), DensityExtensions.ToPixels(57.90907f));
            path.LineTo(DensityExtensions.ToPixels(2.633743f), DensityExtensions.ToPixels(54.995056f));
            path.LineTo(DensityExtensions.ToPixels(1.600542f), DensityExtensions.ToPixels(51.985443f));
            path.LineTo(DensityExtensions.ToPixels(0.81940144f), DensityExtensions.ToPixels(48.90079f));
            path.LineTo(DensityExtensions.ToPixels(0.2956577f), DensityExtensions.ToPixels(45.762165f));
            // The leftmost pair straddles y = 41 (42.59101 + 39.40899 = 82) at x = 38.5·(1 − cos
            // 2.368°) ≈ 0.0329, so no vertex sits at (0, 41). The mirrored outline's left arc uses
            // 4.39-degree steps and reaches x = 0.028, so on the left the two outlines share no
            // vertices and differ by a few thousandths of a unit.
            path.LineTo(DensityExtensions.ToPixels(0.0328883f), DensityExtensions.ToPixels(42.59101f));
            path.LineTo(DensityExtensions.ToPixels(0.0328883f), DensityExtensions.ToPixels(39.40899f));
            path.LineTo(DensityExtensions.ToPixels(0.2956577f), DensityExtensions.ToPixels(36.237835f));
            path.LineTo(DensityExtensions.ToPixels(0.81940144f), DensityExtensions.ToPixels(33.09921f));
            path.LineTo(DensityExtensions.ToPixels(1.600542f), DensityExtensions.ToPixels(30.014555f));
            path.LineTo(DensityExtensions.ToPixels(2.633743f), DensityExtensions.ToPixels(27.004944f));
            path.LineTo(DensityExtensions.ToPixels(3.9119473f), DensityExtensions.ToPixels(24.09093f));
            path.LineTo(DensityExtensions.ToPixels(5.4264226f), DensityExtensions.ToPixels(21.292425f));
            path.LineTo(DensityExtensions.ToPixels(7.1668243f), DensityExtensions.ToPixels(18.628542f));
            path.LineTo(DensityExtensions.ToPixels(9.1212635f), DensityExtensions.ToPixels(16.11748f));
            // Last vertex, the upper-left 45-degree point: 38.5 − 27.2236 = 11.2764 and 41 −
            // 27.2236 = 13.7764.
            path.LineTo(DensityExtensions.ToPixels(11.276389f), DensityExtensions.ToPixels(13.776389f));
            // Close draws the 28th upper-left step back to the start; a stroke without it would
            // leave that short arc piece missing.
            path.Close();
            return path;
        }
        /// <summary>
        /// Mirror image of CreateLeftOpenRingPath about x = 38.5: every x is 77 minus the matching
        /// x there and every y is unchanged, e.g. 77 − 41.447147 = 35.552853 and 77 − (−12.606916)
        /// = 89.606916. Mirroring reverses direction, so this outline runs counter-clockwise with y
        /// downward; if both outlines are added to one Path under non-zero winding, the area they
        /// overlap cancels to unfilled. It spans x from 0.02825203 to 91.49976 and y from 2.5 to
        /// 79.5.
        /// </summary>
        internal static Android.Graphics.Path CreateOuterCirclePath() {
            // Fill type is left at the default non-zero winding.
            Android.Graphics.Path path = new Android.Graphics.Path();
            // The start is one step left of the top-right corner: 91.49976 − 1.892849 ≈ 89.60691.
            // All coordinates are positive here, so no negation is needed.
            path.MoveTo(DensityExtensions.ToPixels(89.60692f), DensityExtensions.ToPixels(2.5f));
            // The top edge runs leftward in 27 steps of 1.892849 down to 38.5; as on the other
            // flat shape, these collinear points add no visible corner.
            path.LineTo(DensityExtensions.ToPixels(87.714066f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(85.82122f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(83.92837f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(82.03552f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(80.14267f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(78.249825f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(76.35697f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(74.46413f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(72.57127f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(70.67843f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(68.78558f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(66.89273f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(64.999886f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(63.107033f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(61.214184f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(59.321335f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(57.428486f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(55.535637f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(53.64279f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(51.749943f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(49.857094f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(47.964245f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(46.071396f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(44.178547f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(42.285698f), DensityExtensions.ToPixels(2.5f));
            path.LineTo(DensityExtensions.ToPixels(40.39285f), DensityExtensions.ToPixels(2.5f));
            // Top of the circle, where the straight edge hands over to the left-hand arc.
            path.LineTo(DensityExtensions.ToPixels(38.5f), DensityExtensions.ToPixels(2.5f));
            // The left half is walked in 41 steps of 4.39 degrees with x = 38.5 − 38.5·sin(angle);
            // y values are the same as in the right-hand arc.
            path.LineTo(DensityExtensions.ToPixels(35.552853f), DensityExtensions.ToPixels(2.6129665f));
            path.LineTo(DensityExtensions.ToPixels(32.623f), DensityExtensions.ToPixels(2.9512036f));
            path.LineTo(DensityExtensions.ToPixels(29.72764f), DensityExtensions.ToPixels(3.512726f));
            path.LineTo(DensityExtensions.ToPixels(26.883757f), DensityExtensions.ToPixels(4.294239f));
            path.LineTo(DensityExtensions.ToPixels(24.108044f), DensityExtensions.ToPixels(5.291156f));
            path.LineTo(DensityExtensions.ToPixels(21.416786f), DensityExtensions.ToPixels(6.497626f));
            path.LineTo(DensityExtensions.ToPixels(18.82578f), DensityExtensions.ToPixels(7.90657f));
            path.LineTo(DensityExtensions.ToPixels(16.350231f), DensityExtensions.ToPixels(9.50972f));
            path.LineTo(DensityExtensions.ToPixels(14.004666f), DensityExtensions.ToPixels(11.297667f));
            path.LineTo(DensityExtensions.ToPixels(11.802849f), DensityExtensions.ToPixels(13.259918f));
            path.LineTo(DensityExtensions.ToPixels(9.757701f), DensityExtensions.ToPixels(15.38496f));
            path.LineTo(DensityExtensions.ToPixels(7.8812246f), DensityExtensions.ToPixels(17.660322f));
            path.LineTo(DensityExtensions.ToPixels(6.184431f), DensityExtensions.ToPixels(20.072649f));
            path.LineTo(DensityExtensions.ToPixels(4.6772785f), DensityExtensions.ToPixels(22.607786f));
            path.LineTo(DensityExtensions.ToPixels(3.3686109f), DensityExtensions.ToPixels(25.250858f));
            path.LineTo(DensityExtensions.ToPixels(2.266108f), DensityExtensions.ToPixels(27.986351f));
            path.LineTo(DensityExtensions.ToPixels(1.3762404f), DensityExtensions.ToPixels(30.798212f));
            path.LineTo(DensityExtensions.ToPixels(0.70422965f), DensityExtensions.ToPixels(33.66994f));
            path.LineTo(DensityExtensions.ToPixels(0.25401956f), DensityExtensions.ToPixels(36.584686f));
            // No vertex at (0, 41): the odd step count leaves a pair at y 39.525345 and 42.474655,
            // and the outline reaches only x = 0.02825203.
            path.LineTo(DensityExtensions.ToPixels(0.02825203f), DensityExtensions.ToPixels(39.525345f));
            path.LineTo(DensityExtensions.ToPixels(0.02825203f), DensityExtensions.ToPixels(42.474655f));
            path.LineTo(DensityExtensions.ToPixels(0.25401956f), DensityExtensions.ToPixels(45.415314f));
            path.LineTo(DensityExtensions.ToPixels(0.70422965f), DensityExtensions.ToPixels(48.33006f));
            path.LineTo(DensityExtensions.ToPixels(1.3762404f), DensityExtensions.ToPixels(51.201786f));
            path.LineTo(DensityExtensions.ToPixels(2.266108f), DensityExtensions.ToPixels(54.01365f));
            path.LineTo(DensityExtensions.ToPixels(3.3686109f), DensityExtensions.ToPixels(56.74914f));
            path.LineTo(DensityExtensions.ToPixels(4.6772785f), DensityExtensions.ToPixels(59.392212f));
            path.LineTo(DensityExtensions.ToPixels(6.184431f), DensityExtensions.ToPixels(61.92735f));
            path.LineTo(DensityExtensions.ToPixels(7.8812246f), DensityExtensions.ToPixels(64.339676f));
            path.LineTo(DensityExtensions.ToPixels(9.757701f), DensityExtensions.ToPixels(66.615036f));
            path.LineTo(DensityExtensions.ToPixels(11.802849f), DensityExtensions.ToPixels(68.74008f));
            path.LineTo(DensityExtensions.ToPixels(14.004666f), DensityExtensions.ToPixels(70.70233f));
            path.LineTo(DensityExtensions.ToPixels(16.350231f), DensityExtensions.ToPixels(72.49028f));
            path.LineTo(DensityExtensions.ToPixels(18.82578f), DensityExtensions.ToPixels(74.09343f));
            path.LineTo(DensityExtensions.ToPixels(21.416786f), DensityExtensions.ToPixels(75.50237f));
            path.LineTo(DensityExtensions.ToPixels(24.108044f), DensityExtensions.ToPixels(76.70885f));
            path.LineTo(DensityExtensions.ToPixels(26.883757f), DensityExtensions.ToPixels(77.705765f));
            path.LineTo(DensityExtensions.ToPixels(29.72764f), DensityExtensions.ToPixels(78.487274f));
            path.LineTo(DensityExtensions.ToPixels(32.623f), DensityExtensions.ToPixels(79.0488f));
            path.LineTo(DensityExtensions.ToPixels(35.552853f), DensityExtensions.ToPixels(79.38703f));
            // Bottom of the circle at (38.5, 79.5), where the bottom edge begins running right.
            path.LineTo(DensityExtensions.ToPixels(38.5f), DensityExtensions.ToPixels(79.5f));
            // The bottom edge runs rightward in 28 steps of 1.892849, ending at the corner x =
            // 91.49976, one step further out than where the top edge began.
            path.LineTo(DensityExtensions.ToPixels(40.39285f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(42.285698f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(44.178547f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(46.071396f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(47.964245f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(49.857094f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(51.749943f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(53.64279f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(55.535637f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(57.428486f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(59.321335f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(61.214184f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(63.107033f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(64.999886f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(66.89273f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(68.78558f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(70.67843f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(72.57127f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(74.46413f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(76.35697f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(78.249825f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(80.14267f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(82.03552f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(83.92837f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(85.82122f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(87.714066f), DensityExtensions.ToPixels(79.5f));
            path.LineTo(DensityExtensions.ToPixels(89.60692f), DensityExtensions.ToPixels(79.5f));
            // (91.49976, 79.5) is the bottom-right corner, where the outline turns upward.
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(79.5f));
            // The right edge climbs in 19 steps of 77/19 ≈ 4.052632, with the same y values as the
            // left edge of the mirrored shape.
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(75.447365f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(71.39474f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(67.3421f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(63.289474f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(59.236843f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(55.18421f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(51.13158f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(47.07895f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(43.026318f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(38.973682f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(34.92105f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(30.868422f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(26.81579f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(22.763159f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(18.710526f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(14.657895f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(10.605263f));
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(6.5526314f));
            // (91.49976, 2.5) is the top-right corner; no LineTo goes back to the start.
            path.LineTo(DensityExtensions.ToPixels(91.49976f), DensityExtensions.ToPixels(2.5f));
            // Close adds the last top-edge segment back to (89.60692, 2.5) so that a stroke draws
            // it and joins the corner.
            path.Close();
            // The Path is returned without any reference kept here, so the caller owns it and can
            // modify or transform it without affecting later calls.
            return path;
        }
    }
}
