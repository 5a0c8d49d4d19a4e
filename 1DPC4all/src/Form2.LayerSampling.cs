/*
 * Samples z-points through the inner layers of a 1D layered structure and evaluates refractive
 * index and fields at each point. Both methods walk layers from index NN-2 down to 1 and never
 * sample the first or last entry. The first pass only counts points from zLSinLayer so the output
 * arrays can be allocated. The second pass fills those arrays and shifts each layer's points by
 * the end z of the layer above it, held in Yl1. The lower-layer method first gets layer amplitudes
 * from frm3's transmission/reflection routines and rescales them to a reference field at layer
 * maxN; the wavelength is re-read from frm1's text box on every call.
 */
#nullable disable warnings // switch off the (annoying) "possible null reference argument for parameter..." for the whole file

using ILNumerics;
using ILNumerics.Exceptions;
using ILNumerics.Drawing;
using static ILNumerics.ILMath;

using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization;
using System.Linq;
using static _1DPC4all.P12;
using static System.Tuple;
using static System.ValueTuple;
using static _1DPC4all.Form1;
using static _1DPC4all.Form3;


namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Imaginary unit used to build the i·k·n·cosθ·z phase exponents below.
        /// </summary>
        public static readonly complex imUnit = complex.i;
        public static readonly complex inf4IL = complex.INF;

        private void SliceDiffDGV4width_RowsAdded(object obj, DataGridViewRowsAddedEventArgs arg)
        {
            AutoHeightGrid(SliceDiffDGV4width);
        }

        /// <summary>
        /// Resizes SliceDiffDGV4width whichever grid raised the removal event.
        /// </summary>
        private void DGVRowsRemoved(object obj, DataGridViewRowsRemovedEventArgs arg)
        {
            AutoHeightGrid(SliceDiffDGV4width);
        }



        // Method to build the z-coordinates across the layers of the 1D structure,
        // running from the top layer down. It outputs the refractive index at each
        // z-point and, optionally, the z-coordinates themselves (out_z1).
        private ILRetArray<complex> AllZ2infTopLayersIL((ILInArray<complex> d4in, ILInArray<complex> n4in) tupleFinal, out (int Nend, int MZind) lastZ1MZind, ILOutArray<complex> out_z1 = null, int numPoints4lambda = 30, ILOutArray<complex> out_n02_1 = null)
        {
            // Follows the ILNumerics scoping pattern, so the input arrays stay valid while
            // temporaries are released when the block ends.
            using (ILScope.Enter(tupleFinal.d4in, tupleFinal.n4in))
            {
                ILArray<complex> arT = tupleFinal.d4in;
                ILArray<complex> nn = tupleFinal.n4in;
                // Define layers in spheres on main layers
                ILArray<double> wIL = P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text);
                int NN = arT.Length;
                int kOut = 0; // starting z-length of layer vector

                // The counting pass must call zLSinLayer with the same arguments as the filling
                // pass, or kTop indexing runs past the allocated length.
                for (int ind5 = (NN - 2); ind5 > 0; ind5--)
                { // MZind loop

                    ILArray<double> zLSinLayer1 = zLSinLayer<complex>(arT[ind5], tocomplex(wIL), numPoints4lambda);
                    kOut += zLSinLayer1.Length;
                }



                ILArray<complex> z4Out = zeros<complex>(1, kOut);
                ILArray<complex> nAtZ = zeros<complex>(1, kOut);
                // Yl1[i] holds the last z of layer i; Yl1[NN-1] stays zero, so layer NN-2 gets no
                // offset, e.g. if it ends at 50, layer NN-3's points are shifted by 50.
                ILArray<complex> Yl1 = zeros<complex>(NN);
                int kTop = 0;
                lastZ1MZind = (0, 1); // last MZind

                for (int tt1 = NN - 2; tt1 > 0; tt1--)
                { // MZind loop
                    ILArray<complex> LayerOUTx1 = tocomplex(zLSinLayer<complex>(arT[tt1], tocomplex(wIL), numPoints4lambda)); // Layer is defined here
                    for (int n1 = 0; n1 < LayerOUTx1.Length; n1++)
                    {
                        z4Out[kTop + n1] = Yl1[tt1 + 1] + LayerOUTx1[n1];
                        nAtZ[kTop + n1] = nn[tt1];
                    }
                    kTop += LayerOUTx1.Length;
                    // If a layer yields no points, this reads the previous layer's last z, so the
                    // offset carries over unchanged.
                    Yl1[tt1] = z4Out[kTop - 1];

                }
                if (!isnull(out_z1))
                {
                    out_z1.a = z4Out;
                }
                // Index values line up point by point with the z values written to out_z1.
                return nAtZ;
            }
        } // AllZ2infTopLayersIL end


        // Supplementary method to calculate the fields in all layers below the top one,
        // scaled to the field amplitude at layer maxN (out_Bmax). It outputs the
        // z-coordinates, the field components and the refractive index at each z-point,
        // and the index ranges of layer maxN (z4Nmax) and of layer imZnumber (z4imD).
        private ILRetArray<complex> AllZ1infLowerLayersIL((ILInArray<complex> aT, ILInArray<complex> nn) tupleFinal, out (int Start, int End) z4imD, bool isPol_p,
                    ILInArray<complex> rho4in, int maxN, out (int Start, int End) z4Nmax,
                    ILOutArray<complex> out_Enorm = null, ILOutArray<complex> out_z1 = null,
                    ILOutArray<complex> out_Etan = null, ILOutArray<complex> out_zEndCut = null, int numPoints4lambda = 30,
                    ILOutArray<complex> out_n02_1 = null, ILOutArray<complex> out_Bmax = null, int imZnumber = 0)
        {
            using (ILScope.Enter(tupleFinal.aT, tupleFinal.nn, rho4in))
            {
                ILArray<complex> arT = tupleFinal.aT;
                ILArray<complex> nn = tupleFinal.nn;
                // Only the real part of rho is used; it is the conserved in-plane index shared by
                // all layers.
                ILArray<complex> rhoRe = tocomplex(real(rho4in));
                ILArray<double> wIL = P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text);
                int NN = arT.Length;
                ILArray<complex> T01 = (0.0 * imUnit);
                ILArray<complex> R01 = (0.0 * imUnit);
                // T01 and R01 start as zero holders and are passed to CalculateToutR; ABfromT01R01
                // then yields per-layer coefficient arrays aa and bb indexed by layer.
                frm3.CalculateToutR<complex>(wIL, rhoRe, arT, nn, isPol_p, null, T01, R01);
                var ab = frm3.ABfromT01R01(T01, R01, 0, maxN);
                ILArray<complex> aa = ab.Item1;
                ILArray<complex> bb = ab.Item2;
                ILArray<complex> theta = zeros<complex>(NN, 1);
                for (int i = 0; i < NN; i++)
                {
                    // Snell's law n_i·sinθ_i = rho; the complex asin gives a complex angle when
                    // rho exceeds n_i.
                    theta[i] = asin(rhoRe / nn[i]);
                }
                ILArray<complex> sinTheta = sin(theta);
                ILArray<complex> cosTheta = cos(theta);
                ILArray<complex> c2 = tocomplex(2.0);
                // A zero out_Bmax means this call sets the reference: the field at the far end of
                // layer maxN, at phase depth arT[maxN], is written back to out_Bmax. Any other
                // value rescales the amplitudes to that reference instead.
                if (out_Bmax == tocomplex(0.0))
                { // if passed from Stand this would be something other than 0 again

                    ILArray<complex> B1Minfk = (tocomplex(2 * pi / wIL) * imUnit) * nn[maxN] * cosTheta[maxN] * arT[maxN];
                    ILArray<complex> B1OutLay = !isPol_p
                        ? (aa[maxN] * exp(-B1Minfk)) + (bb[maxN] * exp(B1Minfk))
                        : sqrt(pow((aa[maxN] * exp(-B1Minfk)) + (bb[maxN] * exp(B1Minfk)), c2)
                            + pow((((aa[maxN] * exp(-B1Minfk)) - (bb[maxN] * exp(B1Minfk))) * sinTheta[maxN]) / cosTheta[maxN], c2));
                    out_Bmax.a = B1OutLay;
                }
                else
                {
                    // At z = 0 inside layer maxN both exponentials equal 1, so the field is just
                    // aa + bb.
                    ILArray<complex> B1OutLay = !isPol_p
                        ? (aa[maxN] + bb[maxN])
                        : sqrt(pow((aa[maxN] + bb[maxN]), c2) + pow(((aa[maxN] - bb[maxN])
                            * sinTheta[maxN]) / cosTheta[maxN], c2));
                    // Makes the start-of-layer field in maxN equal out_Bmax, e.g. B1OutLay = 2 and
                    // out_Bmax = 1 halves every amplitude.
                    aa = aa * out_Bmax / B1OutLay;
                    bb = bb * out_Bmax / B1OutLay;
                }

                int kOut = 0; // starting z-length of layer vector

                for (int ind5 = (NN - 2); ind5 > 0; ind5--)
                { // MZind loop

                    // Layer imZnumber is sampled from the absolute thickness with the real
                    // wavelength; this must match the choice in the filling loop so the counts
                    // agree.
                    ILArray<double> zLSinLayer1 = (imZnumber != 0 && ind5 == imZnumber)
                        ?
                        zLSinLayer<double>(abs(arT[imZnumber]), wIL, numPoints4lambda)
                        :
                        zLSinLayer<complex>(arT[ind5], tocomplex(wIL), numPoints4lambda);

                    kOut += zLSinLayer1.Length;
                }


                ILArray<complex> Etan = zeros<complex>(1, kOut);
                ILArray<complex> Enorm = zeros<complex>(1, kOut);
                ILArray<complex> Htan = zeros<complex>(1, kOut);
                ILArray<complex> zEndCut = zeros<complex>(1, kOut);
                ILArray<complex> n02_1 = zeros<complex>(1, kOut);

                ILArray<complex> Yl1 = zeros<complex>(NN);
                int kTop = 0;
                z4Nmax = (0, 1); // last MZind at maxN
                z4imD = (0, 1); // last MZind at imD

                for (int tt1 = NN - 2; tt1 > 0; tt1--)
                { // MZind loop

                    ILArray<complex> LayerOUTx1 = (imZnumber != 0 && tt1 == imZnumber)
                        ?
                        -imUnit * tocomplex(zLSinLayer<double>(abs(arT[imZnumber]), wIL, numPoints4lambda))
                        :
                        tocomplex(zLSinLayer<complex>(arT[tt1], tocomplex(wIL), numPoints4lambda)); // Layer is defined here


                    for (int n1 = 0; n1 < LayerOUTx1.Length; n1++)
                    {
                        // A is the forward and B the backward partial wave at this point.
                        ILArray<complex> lhs = tocomplex(2 * pi / wIL) * (imUnit * nn[tt1]) * cosTheta[tt1] * LayerOUTx1[n1];
                        ILArray<complex> A1OutLayer1 = aa[tt1] * exp(-lhs);
                        ILArray<complex> B1OutLayer1 = bb[tt1] * exp(lhs);

                        Etan[kTop + n1] = A1OutLayer1 + B1OutLayer1; // sum of total field in z points
                        // s polarisation has no normal E component; p uses (A - B)·tanθ.
                        Enorm[kTop + n1] = !isPol_p ? tocomplex(0) : ((A1OutLayer1 - B1OutLayer1) * sinTheta[tt1]) / cosTheta[tt1];
                        // H follows the polarisation: n·cosθ·(A - B) for s, n·(A - B)/cosθ for p.
                        Htan[kTop + n1] = !isPol_p
                            ? (A1OutLayer1 - B1OutLayer1) * nn[tt1] * cosTheta[tt1]
                            : ((A1OutLayer1 - B1OutLayer1) * nn[tt1]) / cosTheta[tt1];
                        zEndCut[kTop + n1] = Yl1[tt1 + 1] + LayerOUTx1[n1];
                        n02_1[kTop + n1] = nn[tt1];

                    }

                    // Start is taken before kTop advances and End after, so [Start, End) covers
                    // exactly this layer's points; if maxN or imZnumber is not sampled, the range
                    // stays (0, 1).
                    if (tt1 == maxN)
                    {
                        z4Nmax.Start = kTop;
                    }
                    if (imZnumber != 0 && tt1 == imZnumber)
                    {
                        z4imD.Start = kTop;
                    }

                    kTop += LayerOUTx1.Length;

                    if (tt1 == maxN)
                    {
                        z4Nmax.End = kTop;
                    }

                    if (imZnumber != 0 && tt1 == imZnumber)
                    {
                        z4imD.End = kTop;
                    }

                    // Offset for the next layer down, the same chaining as in the top-layer
                    // method.
                    Yl1[tt1] = zEndCut[kTop - 1];

                }

                if (!isnull(out_zEndCut))
                { // make sure last layer is same positive direction
                    // Subtracts each layer's end z (Yl1 entries 1 to NN-1) from the summed
                    // thicknesses, giving the remaining distance measured in the same positive
                    // direction.
                    ILArray<complex> zEndArr = sum(arT, -1);
                    ILArray<complex> endzPrev = Yl1[r(1.0, NN - 1)];
                    out_zEndCut.a = zEndArr - endzPrev;
                }

                if (!isnull(out_z1))
                {
                    out_z1.a = zEndCut;
                }
                if (!isnull(out_Enorm))
                {
                    out_Enorm.a = Enorm;
                }
                if (!isnull(out_Etan))
                {
                    out_Etan.a = Etan;
                }
                if (!isnull(out_n02_1))
                {
                    out_n02_1.a = n02_1;
                }
                // Htan is returned directly; every other per-point array comes back through its
                // out parameter in the same index order as out_z1.
                return Htan;
            }

        } // AllZ1infLowerLayersIL end


    } //partial mail class end
}
