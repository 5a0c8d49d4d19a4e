/*
 * Computes impedance-based quantities for a stack of homogeneous layers and finds peaks in sampled
 * curves. ZintoLayer assigns each layer an impedance from its refractive index and angle, then
 * folds layers one by one from the far end to give the input impedance seen at a chosen layer.
 * d30_k3ofLayer calls it on the stack and on its mirror image to get both neighbours of one layer,
 * then turns them into a depth and the normal wavenumber. findPeakIndices supplies local maxima
 * and their curvature to FindAllPeaks, which refines each peak's position and width by fitting a
 * parabola through three points.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using ILNumerics;
using System.Runtime.CompilerServices;
using System.Drawing;


namespace _1DPC4all
{
    public partial class Form2 : System.Windows.Forms.Form
    {

        /// <summary>
        /// Пусть в одномерной структуре типа «периодически-слоистая-среда» в каждом периоде имеется N 
        /// однородных зон (слоёв) с постоянными про-дольными составляющими векторов электрического 
        /// и магнитного полей ψi и ηi, называемыми далее коэффициентами распределения. Индекс i 
        /// обозначает номер однородной зоны(слоя) в одном периоде. По- лагаем, что в одном периоде имеется N+2 
        /// зон, причем два крайних полубесконечных слоя являются идентиче-ными однородными зонами, а остальные N 
        /// зон задают период. Каждая i-ая зона характеризуется толщиной dі и относительной диэлектрической 
        /// проницаемостью єі. [cтр.18]
        /// Пусть падение света происходит из полубесконечного однородного слоя, и имеет место стационарное 
        /// состояние, при котором в каждой зоне(за исключением первой) один волновой вектор соответствует 
        /// волне, распространяющейся в положительном направлении оси z, а другой — в противоположном 
        /// направлении. При этом направление оси z является выбранным заранее направлением нормали к слоям. 
        /// В структуре может возбуждаться поверхностная волна [cтр.18]
        /// </summary>
        private (ILRetArray<complex>, ILRetArray<complex>) d30_k3ofLayer(ILInArray<complex> dFinal4in, ILInArray<complex> nFinal4in, int layerN3, ILInArray<complex> rhoT4in, ILInArray<complex> lambda4in, bool p_Pol)
        {
            using var scope = ILScope.Enter(dFinal4in, nFinal4in, rhoT4in, lambda4in);
            ILArray<complex> dFinal = dFinal4in;
            ILArray<complex> nFinal = nFinal4in;
            ILArray<complex> rhoT = rhoT4in;
            ILArray<complex> lambda = lambda4in;

            // Number of finite layers: the two outer semi-infinite media are not counted.
            int N_pol = dFinal.Length - 2;

            // Index 1+layerN3 gives the impedance of everything to the right of the layer. In the
            // reversed stack, index 2+N_pol-layerN3 maps to forward layer layerN3-1, which gives
            // everything to the left. Both indices stay in range when layerN3 is between 1 and
            // dFinal.Length-2.
            ILArray<complex> r_Right5 = ZintoLayer(1 + layerN3, lambda, rhoT, dFinal, nFinal, p_Pol);
            ILArray<complex> dFinalReflected = Extensions4FENVOVEL.Reverse4IL(dFinal);
            ILArray<complex> nFinalReflected = Extensions4FENVOVEL.Reverse4IL(nFinal);
            ILArray<complex> r_Left5 = ZintoLayer(2 + N_pol - layerN3, lambda, rhoT, dFinalReflected, nFinalReflected, p_Pol);
            ILArray<complex> n5Num = nFinal[layerN3];
            ILArray<complex> theta5 = ILMath.asin(rhoT / n5Num);
            // Impedance of the layer itself, using the same polarisation formula as ZintoLayer.
            ILArray<complex> chk5 = (p_Pol ? ILMath.cos(theta5) / n5Num : ILMath.pow(n5Num * ILMath.cos(theta5), ILMath.tocomplex(-1.0)));
            // If both neighbours match the layer impedance, the atan argument below becomes
            // -i·2chk²/(2chk²) = -i, a singular point of atan. Only the last element is compared.
            if (chk5[ILMath.end] == r_Left5[ILMath.end] && chk5[ILMath.end] == r_Right5[ILMath.end])
            {
                // Shifting the index by a small complex amount moves the argument off that
                // singular point.
                n5Num = nFinal[layerN3] + 1e-05 * imUnit + ILMath.tocomplex(1e-06);
                theta5 = ILMath.asin(rhoT / n5Num);
                chk5 = (p_Pol ? ILMath.cos(theta5) / n5Num : ILMath.pow(n5Num * ILMath.cos(theta5), ILMath.tocomplex(-1.0)));
            }

            // kz5 is 2π/λ · n · cos(θ) with cos θ = sqrt(1 - (ρ/n)²), i.e. the
            // normal wavenumber component in the chosen layer.
            ILArray<complex> kz5 = ILMath.tocomplex(2 * ILMath.pi) / lambda * n5Num * ILMath.sqrt(ILMath.tocomplex(1.0) - ILMath.pow(rhoT / n5Num, ILMath.tocomplex(2.0)));
            // Combines the left and right input impedances with the layer impedance chk5 into a
            // penetration depth, dividing by the normal wavenumber kz5.
            r_Right5 = ILMath.atan(-imUnit * chk5 * (r_Right5 + r_Left5) / (chk5 * chk5 + r_Left5 * r_Right5)) / kz5;
            // r_Right5 now holds the depth rather than the right impedance.
            return (r_Right5, kz5);
        }

        /// <summary>
        /// Returns, for every rho row and lambda column, the impedance seen at layer layerNum
        /// looking toward the last layer. Index 0 of the recursion is never filled, so it stays
        /// zero.
        /// </summary>
        public ILRetArray<complex> ZintoLayer(int layerNum, ILInArray<complex> lambda4in, ILInArray<complex> rho4in,
                ILInArray<complex> d4in, ILInArray<complex> n4in, bool p_Pol)
        {
            using var scope = ILScope.Enter(lambda4in, rho4in, n4in, d4in);
            ILArray<complex> d4 = d4in;
            ILArray<complex> n4 = n4in;
            ILArray<complex> lambda = lambda4in;
            ILArray<complex> rho = rho4in;
            int len = d4.Length;
            int rhoSize = rho.Size[0];
            int lambdaSize = lambda.Size[1];
            // Each array is layers × rho × lambda. rho runs down the rows and lambda across the
            // columns, so per-layer slices broadcast over both.
            ILArray<complex> Z4 = ILMath.zeros<complex>(len, rhoSize, lambdaSize);
            ILArray<complex> betn = ILMath.zeros<complex>(len, rhoSize, lambdaSize);
            ILArray<complex> coscn = ILMath.zeros<complex>(len, rhoSize, lambdaSize);
            for (int k6 = 0; k6 < len; k6++)
            {
                betn[k6, ILMath.full, ILMath.full] = ILMath.asin(rho / n4[k6]);
                coscn[k6, ILMath.full, ILMath.full] = ILMath.cos(betn[k6, ILMath.full, ILMath.full]);
                // For p_Pol the impedance is cosθ/n, otherwise 1/(n·cosθ). It depends on rho only
                // and is repeated across lambda.
                Z4[k6, ILMath.full, ILMath.full] = (p_Pol ? coscn[k6, ILMath.full, ILMath.full] / n4[k6] : ILMath.pow(n4[k6] * coscn[k6, ILMath.full, ILMath.full], ILMath.tocomplex(-1.0)));
            }
            ILArray<complex> eBN = ILMath.zeros<complex>(len, rhoSize, lambdaSize);
            // The last layer is semi-infinite, so its input impedance equals its own impedance and
            // seeds the recursion.
            eBN[len - 1, ILMath.full, ILMath.full] = Z4[len - 1, ILMath.full, ILMath.full];
            // Walks from the far end toward the start, so eBN[k6] is always ready before it is
            // used for layer k6-1.
            for (int k6 = len - 1; k6 > 1; k6--)
            {
                // Phase thickness of layer k6-1: 2π·n·cosθ·d/λ, times i.
                ILArray<complex> phin = imUnit * 2 * ILMath.pi * n4[k6 - 1] * coscn[k6 - 1, ILMath.full, ILMath.full] * d4[k6 - 1] / lambda;
                ILArray<complex> ephin = ILMath.exp(phin);
                ILArray<complex> ephin_ = ILMath.exp(-phin);
                // Carries the impedance behind the layer through its thickness. With d=0 the phase
                // is 0 and the result equals eBN[k6]. When eBN[k6] equals Z4, the result is Z4
                // again.
                eBN[k6 - 1, ILMath.full, ILMath.full] = Z4[k6 - 1, ILMath.full, ILMath.full] * (((Z4[k6 - 1, ILMath.full, ILMath.full] + eBN[k6, ILMath.full, ILMath.full]) * ephin_ + (-Z4[k6 - 1, ILMath.full, ILMath.full] + eBN[k6, ILMath.full, ILMath.full]) * ephin) / ((Z4[k6 - 1, ILMath.full, ILMath.full] + eBN[k6, ILMath.full, ILMath.full]) * ephin_ + (Z4[k6 - 1, ILMath.full, ILMath.full] - eBN[k6, ILMath.full, ILMath.full]) * ephin));
            }
            return eBN[layerNum, ILMath.full, ILMath.full];
        }

        /// <summary>
        /// Find peaks' boundaries (by rho)
        /// </summary>
        private int[] findPeakIndices_old(ILInArray<double> yValues4in, ILOutArray<double> out_diff2ZZ,
            double diff2yThreshold = 0.000000007, bool isConsole = false)
        {
            using var scope = ILScope.Enter(yValues4in);
            ILArray<double> yValues = yValues4in;
            if (isConsole)
            {
                // The second difference is negated so that peaks are positive. It is written to
                // interior points only.
                out_diff2ZZ[ILMath.r(1, ILMath.end - 1)] = -ILMath.diff(yValues, 2);
            }
            List<int> peaks = new List<int>();
            // A point counts as a peak if it is not below either neighbour and 2y[i]-y[i-1]-y[i+1]
            // exceeds the threshold. A flat plateau has curvature 0, so it is rejected unless the
            // threshold is negative.
            for (int k10 = 1; k10 < yValues.Length - 1; ++k10)
                if (yValues[k10] >= yValues[k10 + 1] && yValues[k10] >= yValues[k10 - 1] &&
                       2 * yValues[k10] - yValues[k10 - 1] - yValues[k10 + 1] > diff2yThreshold)
                    peaks.Add(k10);
            return peaks.ToArray();
        }

        private int[] findPeakIndices(ILInArray<double> yValues4in, ILOutArray<double> out_diff2ZZ,
            double diff2yThreshold = 0.000000007)
        {
            using var scope = ILScope.Enter(yValues4in);
            ILArray<double> yValues = yValues4in;

            ILArray<double> diffyValues = ILMath.diff(yValues);
            ILArray<double> yValues_plusOne4Left = ILMath.zeros<double>(yValues.Size);
            ILArray<double> yValues_plusOne4Right = ILMath.zeros<double>(yValues.Size);
            // After this block, Left[i] = y[i+1]-y[i] and Right[i] = y[i]-y[i-1], with both set to
            // 0 at the first and last points.
            yValues_plusOne4Left[ILMath.r(0, ILMath.end - 1)] = diffyValues;
            yValues_plusOne4Left[0] = 0d;
            yValues_plusOne4Right[ILMath.r(1, ILMath.end)] = diffyValues;
            yValues_plusOne4Right[ILMath.end] = 0d;
            ILLogical ypl4L = yValues_plusOne4Left <= 0;
            ILLogical ypl4R = yValues_plusOne4Right >= 0;
            ILLogical isLocalMax = ILMath.and(ypl4L, ypl4R);
            // Right minus Left equals 2y[i]-y[i-1]-y[i+1]. For y=[0,1,3,1,0], index 2 gives
            // Left=-2, Right=2 and curvature 4, so it is a peak. The endpoints have curvature 0
            // and fail any positive threshold.
            ILArray<double> d2repeat = yValues_plusOne4Right - yValues_plusOne4Left;
            ILLogical isAboveThreshold = (d2repeat >= diff2yThreshold);
            // Returns the curvature array to the caller, which uses it for the width estimate.
            out_diff2ZZ.a = d2repeat;

            return Extensions4FENVOVEL.ToSystem<int>(ILMath.toint32(ILMath.find(ILMath.toint32(ILMath.and(isLocalMax, isAboveThreshold)))));

        }

        public (double adjustedX, double originalIndex, double FWHM_y, int)[] FindAllPeaks(ILInArray<double> xValues4in,
            ILInArray<double> yValues4in, double diff2yThreshold = 0.00001, bool isConsole = false)
        {
            using var scope = ILScope.Enter(yValues4in, xValues4in);
            // Only y is transposed to match the orientation findPeakIndices and the indexing below
            // expect.
            ILArray<double> yValues = yValues4in.T;
            ILArray<double> xValues = xValues4in;

            ILArray<double> d2ZZ = ILMath.zeros<double>(yValues.Size);
            // A positive threshold excludes endpoint peaks, which keeps index-1 and index+1 in
            // range below.
            int[] peakIndices = findPeakIndices(yValues, d2ZZ, diff2yThreshold);

            ILArray<int> peakIndices4IL = peakIndices;
            string textToPrint = "";
            var results = new (double adjustedX, double originalIndex, double FWHM_y, int)[peakIndices.Length];
            for (int i = 0; i < peakIndices.Length; ++i)
            {
                int index = peakIndices[i];
                // Vertex of the parabola through three points, assuming uniform spacing h =
                // x[i+1]-x[i]. For x=[0,1,2] and y=[1,3,2]: offset = 1·(2-1)/(2·3) = 1/6, so
                // adjustedX ≈ 1.167.
                ILArray<double> adjustedX = xValues[index] +
                    (xValues[index + 1] - xValues[index]) *
                    (yValues[index + 1] - yValues[index - 1]) / (2 * (2 * yValues[index] - yValues[index + 1] - yValues[index - 1]));
                results[i].adjustedX = (double)adjustedX;
                textToPrint += results[i].adjustedX.ToString() + ";  " + "\n";

                // Width estimate from peak height and curvature: sqrt(|8·y·h²/curvature|). With
                // y=3, h=1 and curvature 3 this gives sqrt(8) ≈ 2.83.
                results[i].FWHM_y = P12.frm0.ILArrayTo1DSystemArray<double>(ILMath.sqrt(ILMath.abs((8 * yValues[index] * (xValues[index + 1] - xValues[index]) * (xValues[index + 1] - xValues[index])) / (d2ZZ[index]))))[0];
                results[i].originalIndex = peakIndices[i];
            }
            // Console mode plots the curve and its curvature with the peaks marked and lists the
            // refined positions.
            if (isConsole)
            {
                P12.frm0.ShowILPlotInNewForm($"peakIndices.Count={peakIndices.Length}", xValues, yValues, xValues[peakIndices4IL], yValues[peakIndices4IL], textToPrint);
                P12.frm0.ShowILPlotInNewForm($"d2peakIndices.Count={peakIndices.Length}", xValues, d2ZZ,
                    xValues[peakIndices4IL], d2ZZ[peakIndices4IL], textToPrint);
            }
            return results;
        }

    }
}
