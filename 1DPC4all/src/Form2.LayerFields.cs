/*
 * Computes the optical field profile across a one-dimensional layer stack for a given rho, using
 * the wavelength typed into another form. AllZ1infLowerLayersIL is run twice, once on the stack as
 * given and once on the reversed stack, and the two results are spliced at a common point index.
 * The result is |E|^2 along z, and optionally the z grid, the permittivity profile and several
 * plot windows. The return value is kz of the first and last layers. zLSinLayer builds an evenly
 * spaced z grid inside one layer whose density scales with its thickness.
 */
using ILNumerics;
using ILNumerics.Drawing;
using static ILNumerics.ILMath;
namespace _1DPC4all;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;


public partial class Form2 : Form
{
    public ILRetArray<complex> AllLayersFields(
    (ILInArray<complex> d4in, ILInArray<complex> n4in) tupleFinal,
    bool isPol_p,
    ILInArray<complex> rho4in,
    int maxN,
    ILOutArray<double> out_absE2 = null,
    ILOutArray<complex> out_z01 = null,
    bool hasPlot = false,
    int numPoints4lambda = 30,
    ILOutArray<complex> out_eps02_1 = null,
    int imZnum = 0,
    double kz0NimAdd=0)
    {
        // The scope covers the three input arrays, so ILNumerics manages the lifetime of the
        // temporaries created here.
        using var scope = ILScope.Enter(tupleFinal.d4in, tupleFinal.n4in, rho4in);
        ILArray<complex> dL = tupleFinal.d4in;
        ILArray<complex> nL = tupleFinal.n4in;
        ILArray<complex> rho = rho4in;
        // Lambda is parsed from frm1's wavelength text box on every call, not passed in.
        ILArray<double> lambda = P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text);
        int nrLds = dL.Length;
        ILArray<complex> theta = zeros<complex>(nrLds, 1);
        ILArray<complex> kz = zeros<complex>(nrLds, 1);
        for (int w = 0; w < nrLds; w++)
        {
            // Each layer gets a complex angle from rho relative to that layer's nL value; kz is
            // 2π/lambda times nL times the cosine of that angle.
            theta[w] = asin(rho / nL[w]);
            kz[w] = tocomplex(2 * pi / lambda) * nL[w] * cos(theta[w]);
        }
        // These zero scalars go into the forward solve as containers, which it fills with
        // per-point profiles that are sliced below.
        ILArray<complex> EnormN = 0.0 * imUnit, zNs = 0.0 * imUnit, EtanN = 0.0 * imUnit, zEndCutN = 0.0 * imUnit, nN = 0.0 * imUnit;
        ILArray<complex> fieldAtMaxN = tocomplex(0.0);
        ILArray<complex> fieldsN = AllZ1infLowerLayersIL((dL, nL), out (int, int) imEdges, isPol_p, rho, maxN, out (int, int) maxNRange, EnormN, zNs, EtanN, zEndCutN, numPoints4lambda, nN, fieldAtMaxN, imZnum);
        ILArray<complex> EnormP = 0.0 * imUnit, zPs = 0.0 * imUnit, EtanP = 0.0 * imUnit, zEndCutP = 0.0 * imUnit, nP = 0.0 * imUnit;
        // The mirrored solve reverses thickness and index order, so maxN and imZnum are mirrored
        // too. For example, with 5 layers, maxN 1 becomes 5-1-1 = 3, the same layer counted from
        // the other end.
        ILArray<complex> fieldsP = AllZ1infLowerLayersIL((Extensions4FENVOVEL.Reverse4IL<complex>(dL), Extensions4FENVOVEL.Reverse4IL<complex>(nL)), out _, isPol_p, rho, nrLds - maxN - 1, out _, EnormP, zPs, EtanP, zEndCutP, numPoints4lambda, nP, fieldAtMaxN, nrLds - 1 - imZnum);
        // Reversing the mirrored results puts them back in the forward z order so they line up
        // with the N arrays point by point.
        EnormP = Extensions4FENVOVEL.Reverse4IL<complex>(EnormP);
        EtanP = Extensions4FENVOVEL.Reverse4IL<complex>(EtanP);
        fieldsP = Extensions4FENVOVEL.Reverse4IL<complex>(fieldsP);
        nP = Extensions4FENVOVEL.Reverse4IL<complex>(nP);
        int imIdx = maxNRange.Item1;
        // Scales EtanP so its magnitude at imIdx equals EtanN's there. For example, |EtanP|=2 and
        // |EtanN|=0.5 gives a divisor of 4.
        EtanP = EtanP / tocomplex(abs(EtanP[0, imIdx]) / abs(EtanN[0, imIdx]));
        // Splice: points 0..imIdx come from the forward solve and imIdx+1..end from the mirrored
        // one.
        ILArray<complex> Ets = EtanN[0, r(0, imIdx)].Concat(EtanP[0, r(imIdx + 1, end)], 1);
        ILArray<complex> Ebs = EnormN[0, r(0, imIdx)].Concat(EnormP[0, r(imIdx + 1, end)], 1);
        ILArray<complex> fields = fieldsN[0, r(0, imIdx)].Concat(fieldsP[0, r(imIdx + 1, end)], 1);
        ILArray<complex> nProf = nN[0, r(0, imIdx)].Concat(nP[0, r(imIdx + 1, end)], 1);
        ILArray<double> absEb = abs(Ebs);
        ILArray<double> absEt = abs(Ets);

        // |E|^2 is the sum of the squared magnitudes of the normal and tangential parts.
        ILArray<double> absE2 = absEb * absEb + absEt * absEt;
        if (hasPlot) {
            P12.frm0.ShowILPlotInNewForm($"from maxN: profile of abs(E) at rho ={rho}",
            abs(zNs),
            abs(Ets), abs(zNs), abs(EtanP), "UpDown");
        }

        if (!isnull(out_absE2))
        {
            out_absE2.a = absE2;
        }
        if (!isnull(out_z01))
        {
            out_z01.a = zNs;
        }
        if (!isnull(out_eps02_1))
        {
            out_eps02_1.a = nProf * nProf;
        }
        // Only the outer layers' kz are returned, and kz0NimAdd adds to their imaginary parts.
        ILArray<complex> out_kz02_0 = zeros<complex>(2);
        out_kz02_0[0] = kz[0];
        out_kz02_0[1] = kz[end];
        ILArray<complex> kyamcpx1 = kz0NimAdd * imUnit;
        out_kz02_0 = out_kz02_0 + kyamcpx1;
        if (hasPlot)
        {
            if (imZnum != 0) { ILArray<double> myXposPoints = zeros<double>(2); myXposPoints[0] = (double)imEdges.Item1; myXposPoints[1] = (double)imEdges.Item2; ILArray<double> myFPoints = zeros<double>(2); myFPoints[0] = 1.1; myFPoints[1] = 1.1; 
                    P12.frm0.ShowILPlotInNewForm($"profile of absE2 at rho ={rho} with an image layer", counter<double>(0, 1, absE2.Length), absE2, myXposPoints, myFPoints, "|E|^2"); }

            // Drops the first 28 characters of rho's text form; Join given a single string returns
            // it unchanged.
            string eds = string.Join(", ρ =", rho.ToString().Remove(0, 28));
            ILArray<complex> aux1 = imUnit * tocomplex(imag(out_kz02_0[0]));
            ILArray<complex> aux2 = imUnit * tocomplex(imag(out_kz02_0[1]));
            ILArray<double> lambda_m = 1.0 * lambda;
            // Because lambda_m equals lambda, this grid has numPoints4lambda points spanning one
            // wavelength past the last z.
            ILArray<double> x_nm1 = linspace(zNs[zNs.Length - 1], todouble(zNs[zNs.Length - 1]) + lambda_m, numPoints4lambda / lambda * lambda_m);
            // aux1 is i·Im(kz), so the exponent is real and the magnitude falls as
            // exp(-Im(kz)·Δx). For example, Im(kz)=0.01 and Δx=100 gives about 0.37.
            ILArray<double> fieldsPlus = abs(fields[fields.Length - 1] * exp(imUnit * aux1 * tocomplex(x_nm1 - todouble(zNs[zNs.Length - 1]))));
            // The intensity uses twice the distance, so it decays as exp(-2·Im(kz)·Δx).
            ILArray<double> out_abs_1k000_ = absE2[absE2.Length - 1] * abs(exp(imUnit * aux1 * tocomplex(2 * (x_nm1 - todouble(zNs[zNs.Length - 1])))));
            ILArray<double> x_0nm1 = linspace(zNs[0], todouble(zNs[0]) - lambda_m, numPoints4lambda / lambda * lambda_m);
            // On the left side Δx is negative and the sign is flipped, so the field also decays
            // away from the stack.
            ILArray<double> fieldsMinus = abs(fields[0] * exp(-imUnit * aux2 * tocomplex(x_0nm1 - todouble(zNs[0]))));
            ILArray<double> out_abs_0k0001_ = absE2[0] * abs(exp(-imUnit * aux2 * tocomplex(2 * (x_0nm1 - todouble(zNs[0])))));
            // Each segment is reversed or descending, so the joined arrays run from right
            // extension to stack to left extension in decreasing x.
            ILArray<double> out_imX_plus = Extensions4FENVOVEL.Reverse4IL<double>(absE2).Concat(out_abs_0k0001_, 1);
            ILArray<double> out_absPlus = Extensions4FENVOVEL.Reverse4IL<double>(out_abs_1k000_).Concat(out_imX_plus, 1);
            ILArray<double> out_xPrePlus = todouble(Extensions4FENVOVEL.Reverse4IL<complex>(zNs)).Concat(todouble(x_0nm1), 1);
            ILArray<double> out_xPlus = Extensions4FENVOVEL.Reverse4IL<double>(x_nm1).Concat(out_xPrePlus, 1);
            ILArray<double> out_yPlus = Extensions4FENVOVEL.Reverse4IL<double>(abs(fields)).Concat(fieldsMinus, 1);
            ILArray<double> out_yPlus1 = Extensions4FENVOVEL.Reverse4IL<double>(fieldsPlus).Concat(out_yPlus, 1);
            var titleStr = "profile of abs(E)^2 at ρ =" + eds;

            var xPlotData = new (double[] X, double[] Y, string)[]{
                (Extensions4FENVOVEL.ToSystem<double>(out_xPlus), Extensions4FENVOVEL.ToSystem<double>(out_absPlus), "absE2"),
                (Extensions4FENVOVEL.ToSystem<double>(out_xPlus), Extensions4FENVOVEL.ToSystem<double>(out_yPlus1), "H_y-tan")
            };
            P12.frm0.ShowPlotsInNewForm(titleStr, todouble(zNs), abs(real(nProf)) / 1.0, xPlotData);
            // The initial dictionary values are overwritten before each PlotInChart call.
            var dictPars = new Dictionary<string, string>();
            dictPars.Add("nameY", "n or k");
            dictPars.Add("nameX", "λ or λ");
            dictPars.Add("color", "Red or Blue");
            frm4plot1 = new FormAuxImages("Epsilon distributions");
            frm4plot1.Show();
            dictPars["nameY"] = "epsilon(x) [distribution along Layers]";
            dictPars["nameX"] = "x, nm";
            dictPars["color"] = "Blue";
            // Permittivity goes to the upper panel and the extended intensity to the lower one.
            P12.frm3.PlotInChart(todouble(zNs), real(nProf * nProf), dictPars, frm4plot1.splitContainer.Panel1);
            dictPars["nameY"] = "I(x) [distribution along Layers]";
            dictPars["nameX"] = "x, nm";
            dictPars["color"] = "Red";
            P12.frm3.PlotInChart(Extensions4FENVOVEL.ToSystem<double>(out_xPlus), Extensions4FENVOVEL.ToSystem<double>(out_absPlus), dictPars, frm4plot1.splitContainer.Panel2);
        }
        return out_kz02_0;
    }
    public ILRetArray<double> zLSinLayer<T>(ILInArray<T> dFin_jj4in, ILInArray<T> lambda04in, int numPoints4lambda)
    {
        using var scope = ILScope.Enter(dFin_jj4in, lambda04in);
        ILArray<double> d = todouble(dFin_jj4in);
        ILArray<double> lambda0 = todouble(lambda04in);
        // The point count scales with thickness relative to lambda0. For example, d=200,
        // lambda0=600 and numPoints4lambda=30 give 10 points.
        ILArray<double> z = linspace(0, d, toint32((double)(numPoints4lambda) / lambda0 * d));
        // When only one point results, writing at column 1 grows the array to two equal points.
        if (z.Length == 1) { z[0, 1] = z[0]; }
        return z;
    }
}
