using ILNumerics;
using ILNumerics.Drawing;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static ILNumerics.ILMath;

namespace _1DPC4all;

public partial class Form2 : Form
{
    /// <summary>
    /// Perform linear interpolations (LI) of the field squared.
    /// Beyond the threshold distance the field follows an exponential envelope.
    /// </summary>
    /// <param name="z014in">z coordinates of the samples</param>
    /// <param name="absE24in">Absolute value of the electric field squared at those z</param>
    /// <param name="z4Max4in">Common z grid the samples are interpolated onto</param>
    /// <param name="dTotalSum_i4in">Threshold distance</param>
    /// <param name="kz0N4in">Complex propagation constants; the first one sets the decay of the tail</param>
    /// <returns>Field squared at each z value</returns>
    private ILRetArray<complex> LinearAbsE2_expTails(ILInArray<complex> z014in, ILInArray<double> absE24in, ILInArray<double> z4Max4in, ILInArray<double> dTotalSum_i4in, ILInArray<complex> kz0N4in)
    {//find the distance of interpolation
        using (ILScope.Enter(z014in, absE24in, z4Max4in,dTotalSum_i4in, kz0N4in))
        {
            ILArray<complex> z01 = z014in;
            ILArray<double> absE24 = absE24in;
            ILArray<double> z4Max4 = z4Max4in;
            ILArray<double> dTotalSum_i4 = dTotalSum_i4in;
            ILArray<complex> kz0N4 = kz0N4in;
            ILArray<complex> ze2_ = zeros<complex>(z4Max4.Size);//field squared at z_max
            // When the threshold reaches the last grid point no tail is needed and plain
            // interpolation covers the whole grid.
            if (dTotalSum_i4 < z4Max4[end])
            {
                // The index counts grid points at or below the threshold, minus one, so it is the
                // last grid point not beyond the threshold; clamping keeps it at 0 when the
                // threshold lies below the first point.
                int indx0linInt = ((int)(sum(toint32(ge(dTotalSum_i4, z4Max4))) - 1)).Clamp(0, z4Max4.Length - 1);//get the index of z_max
                ILArray<complex> absE2_LI_01 = P12.frm0.LinearInterpolation(z01, tocomplex(absE24), tocomplex(z4Max4),false);
                // Both ranges include the break index, so the tail assignment overwrites that
                // point with the envelope start.
                ze2_[0, r(0, indx0linInt)] = absE2_LI_01[0, r(0,indx0linInt)];
                // The tail takes the magnitude of exp(2i·kz·Δz) relative to the break point, so it
                // equals 1 there and decays with the imaginary part of the first propagation
                // constant; the factor 2 matches the field being squared. It scales the value at
                // the break, so the profile stays continuous there.
                ze2_[0, r(indx0linInt, end)] = absE2_LI_01[0, indx0linInt] * tocomplex(abs(exp(imUnit * kz0N4[0] * tocomplex(2 * (z4Max4[0, r(indx0linInt, end)] - z4Max4[indx0linInt])))));//exponential envelope beyond z_max
            }
            else
                ze2_ = P12.frm0.LinearInterpolation(z01, tocomplex(absE24), tocomplex(z4Max4),false);///linear interpolation of absE2n
            return ze2_;
        }
    }

    private ILRetArray<complex> LinearEpsilon_tails(ILInArray<complex> z014in, ILInArray<complex> eps4in, ILInArray<double> z4Max4in, ILInArray<double> dTotalSum_i4in)
    {//find the distance of interpolation
        using (ILScope.Enter(z014in, eps4in, z4Max4in, dTotalSum_i4in))
        {
            ILArray<complex> z01 = z014in;
            ILArray<complex> eps4 = eps4in;
            ILArray<double> z4Max4 = z4Max4in;
            ILArray<double> dTotalSum_i4 = dTotalSum_i4in;
            ILArray<complex> eps_ = ones<complex>(z4Max4.Size);//permittivity defaults to 1
            if (dTotalSum_i4 < z4Max4[end])
            {
                int indx0linInt = ((int)(sum(toint32(ge(dTotalSum_i4, z4Max4))) - 1)).Clamp(0, z4Max4.Length - 1);//get the index of z_max
                ILArray<complex> eps_LI_01 = P12.frm0.LinearInterpolation(z01, eps4, tocomplex(z4Max4), false);
                eps_[0, r(0, indx0linInt)] = eps_LI_01[0, r(0, indx0linInt)];
                // The tail, break point included, takes the last permittivity value without any
                // blending at the break.
                eps_[0, r(indx0linInt, end)] = tocomplex(eps4[end]);//constant tail from the last permittivity value
            }
            else
                eps_ = P12.frm0.LinearInterpolation(z01, eps4, tocomplex(z4Max4), false);///linear interpolation, no extrapolation
            return eps_;
        }
    }

    /// <summary>
    /// Builds the profile from a forward and a reversed pass over the layer thicknesses and refractive indices,
    /// joined at the break index of the forward pass.
    /// </summary>
    /// <param name="tupleFinal">Pair of layer thickness and refractive index arrays</param>
    /// <param name="out_z01">Optional output of the z coordinates of the forward pass</param>
    /// <param name="numPoints4lambda">Number of points per wavelength</param>
    /// <returns>Squared joined profile</returns>
    public ILRetArray<complex> EpsilonProfile((ILInArray<complex> d4in, ILInArray<complex> n4in) tupleFinal, ILOutArray<complex> out_z01 = null, int numPoints4lambda=30)
    {
        using (ILScope.Enter(tupleFinal.d4in, tupleFinal.n4in))
        {
            ILArray<complex> dL = tupleFinal.d4in;
            ILArray<complex> nL = tupleFinal.n4in;
            ILArray<complex> zFwd = 0 * imUnit;
            (int, int) tup_1;//tup wrapper
            ILArray<complex> nFwd = AllZ2infTopLayersIL((dL, nL),out tup_1,zFwd, numPoints4lambda);

            ILArray<complex> zRev = 0 * imUnit;
            (int, int) tup_1Rev;
            // The inputs are reversed before the pass and the result reversed back, so both passes
            // are indexed in the same direction before joining.
            ILArray<complex> nRev = Extensions4FENVOVEL.Reverse4IL<complex>(AllZ2infTopLayersIL((dL.Reverse4IL(), nL.Reverse4IL()), out tup_1Rev, zRev,numPoints4lambda));

            int indx1 = tup_1.Item1;// break at Real Range for Forward pass
            // The break index appears once: the forward pass supplies points 0..indx1 and the
            // reversed pass starts at indx1+1, so the joined length matches the full grid.
            ILArray<complex> nJoined = nFwd[0, r(0, indx1)].Concat(nRev[0, r(indx1 + 1, end)], 1);// forward pass up to the break, reversed pass after it
            if (!isnull(out_z01))
                out_z01.a = zFwd;
            return nJoined * nJoined;
        }
    }
}
