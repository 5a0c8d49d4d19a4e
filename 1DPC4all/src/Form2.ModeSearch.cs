using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ILNumerics;
using static _1DPC4all.P12;
using DataTable = System.Data.DataTable;
using System.Numerics;

namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Runs the two-stage mode search. It first validates the λ and ρ ranges and builds a layer
        /// stack for each slice column. It then finds one mode per slice and picks a reference
        /// slice. From that slice's field it estimates an effective index for every other slice.
        /// Finally it treats the slices as a stack of layers, searches that stack for modes and
        /// hands the result to AddNeffRadioButton.
        /// </summary>
        private void button2DCalc_Click(object sender, EventArgs e)
        {
            // Passed to every search and field call below, so none of them draws plots during this
            // run.
            bool showPlots = false;

            // Equal bounds count as invalid too; the method returns before any control is disabled
            // or any field is touched.
            if ((frm1.str2dbl(textBox4LambdaMin.Text) >= frm1.str2dbl(textBox4LambdaMax.Text)))
            {
                textBox4LambdaMin.SelectAll(); textBox4LambdaMax.SelectAll();
                MessageBox.Show("Insert λ_max > λ_min", "wrong data range", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else { textBox4LambdaMin.DeselectAll(); textBox4LambdaMax.DeselectAll(); }

            if ((frm1.str2dbl(textBox4RhoMin.Text) >= frm1.str2dbl(textBox4RhoMax.Text)))
            {
                textBox4RhoMin.SelectAll(); textBox4RhoMax.SelectAll();
                MessageBox.Show("Insert ρ_max > ρ_min", "wrong data range", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else { textBox4RhoMin.DeselectAll(); textBox4RhoMax.DeselectAll(); }

            // The button caption is overwritten with progress text during the run and restored
            // from this value on both exit paths.
            string oldText = frm2.button2DCalc.Text;
            int progressPercent = 0;
            button4E2xу.Enabled = false;
            flowLayoutPanel4nEff.Enabled = false;
            frm3.lastTipedPointIndex = 0;



            #region rho from Min to Max:
            double RhoMin = frm1.str2dbl(textBox4RhoMin.Text);
            double RhoMax = frm1.str2dbl(textBox4RhoMax.Text);

            #region each layer calculation:
            // With a step of 0.00001, ρ from 1.0 to 1.5 gives (int)(0.5/0.00001) = 50000 grid
            // points. The cast truncates, and linspace then spaces the points by
            // (RhoMax−RhoMin)/(rhoN−1). deltaardNdx is only forwarded to AllLayersFields.
            double deltaRho = 0.00001, deltaardNdx = 0.000002;
            int rhoN = (int)((RhoMax - RhoMin) / deltaRho);
            ILArray<double> rho_nd = ILMath.linspace(RhoMin, RhoMax, rhoN);
            // The same value is the extension passed to Add2extDLayers and the divisor that sets
            // the z-grid density further down.
            ILArray<double> fenvovel0 = frm1.str2dbl(frm1.textBox4Lambda.Text);
            deltaExtL = ILMath.tocomplex(1 * fenvovel0);
            // One column per slice; the NL+4 rows hold the extended stacks that Add2extDLayers and
            // Add2extNLayers return.
            ILArray<complex> d4Layers = ILMath.zeros<complex>(NL + 2 + 2, totalSliceN);
            ILArray<complex> nOfL4lyrs = ILMath.zeros<complex>(NL + 2 + 2, totalSliceN);
            ILArray<complex> dn4ri = ILMath.zeros<complex>(NL + 2, 2);
            #endregion

            ILArray<double> sumdN4totalSliceN = ILMath.zeros<double>(totalSliceN);
            // Filled one column per slice in the second loop with the reversed cumulative
            // thickness of that slice.
            revCumulativeSumDx = ILMath.zeros<double>(d4Layers.S);
            for (int ri = 0; ri < totalSliceN; ri++)
            {
                var currentDGV = listDGVfor2D[ri];

                #region for increasing Index; Calculation dn and z Layers matrices:
                // FilldnFinal returns thicknesses in column 0 and refractive indices in column 1.
                dn4ri = FilldnFinal(currentDGV, false);
                ILArray<complex> d4ri = dn4ri[ILMath.full, 0];
                ILArray<complex> n4ri = dn4ri[ILMath.full, 1];

                // The first and last thicknesses are zeroed before the extension is added.
                d4ri[0] = 0 * imUnit; d4ri[ILMath.end] = 0 * imUnit;

                d4Layers[ILMath.full, ri] = Extensions4FENVOVEL.Add2extDLayers<complex>(d4ri, deltaExtL);
                nOfL4lyrs[ILMath.full, ri] = Extensions4FENVOVEL.Add2extNLayers<complex>(n4ri);

                var dN4ri = ILMath.todouble(d4Layers[ILMath.full, ri]);
                // Total extended thickness of this slice; the largest of these sets the common z
                // grid length.
                sumdN4totalSliceN[ri] = ILMath.sum(dN4ri);
                #endregion
            }
            ILArray<double> dTotalMax = ILMath.max(sumdN4totalSliceN);
            // The point count scales with thickness measured in units of fenvovel0. For example,
            // dTotalMax 3, numPoints4Lambda_dMaxTotal 100 and fenvovel0 1 give 300 points from 0
            // to 3.
            z4Max = ILMath.linspace(0, dTotalMax, dTotalMax * numPoints4Lambda_dMaxTotal / fenvovel0);
            var dzN = z4Max[1] - z4Max[0];

            int nZ = z4Max.Length;
            ILArray<complex> linearEpsZ = ILMath.zeros<complex>(totalSliceN, nZ);
            linearAbsE2zBest = ILMath.zeros<complex>(1, nZ);


            ILArray<complex> n_lmn = ILMath.zeros<complex>(totalSliceN, 2);
            // Slices without a hit keep the default tuple, whose zero rho_l_m_n makes their
            // lambda4dMaxTotal zero.
            var rho_peake_nmax_abs_sin_L = new (double Nmax_eff, double rho_l_m_n, double delta_max, int maxRhoNum)[totalSliceN];

            n_eff = ILMath.zeros<complex>(totalSliceN);
            d_eff = ILMath.zeros<complex>(totalSliceN);
            ILArray<double> lambda4dMaxTotal = ILMath.zeros<double>(totalSliceN);


            #region Calculation the refractive index (maximal index) of each SliceN in 2D-profile:
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            button2DCalc.Enabled = false;
            #region for each Layer (point Index = ri) calculation:
            // Collects the slices for which the search found no peak.
            List<int> neffIndx = new List<int>();
            for (int ri = 0; ri < totalSliceN; ri++)
            {
                var rho_peake_nmax_abs_sin4ri = FindNmaxAndAllRhoPeaks(((d4Layers[ILMath.full, ri], nOfL4lyrs[ILMath.full, ri])),
                        frm1.radio4p_pol.Checked, rho_nd, showPlots);
                int len_rpaa = rho_peake_nmax_abs_sin4ri.Count();
                // With no peak the slice is recorded. With one peak it is taken as is. With
                // several, the one with the largest Nmax_eff wins. The complex index is built as
                // Nmax_eff + i·delta_max.
                switch (len_rpaa)
                {
                    case 0:
                        neffIndx.Add(ri); //no hits of rho_l_m_n for ri-layer
                        break;
                    case 1:
                        rho_peake_nmax_abs_sin_L[ri] = rho_peake_nmax_abs_sin4ri[0];
                        n_eff[ri] = ILMath.tocomplex(rho_peake_nmax_abs_sin4ri[0].Item1) + imUnit * ILMath.tocomplex(rho_peake_nmax_abs_sin4ri[0].Item3);
                        break;
                    default:
                        var XX = rho_peake_nmax_abs_sin4ri.MaxBy(a => a.Item1);
                        rho_peake_nmax_abs_sin_L[ri] = XX;
                        n_eff[ri] = ILMath.tocomplex(XX.Item1) + imUnit * ILMath.tocomplex(XX.Item3);
                        break;
                }
                // The outer slices get zero width. Inner widths come from row 0 of
                // SliceDiffDGV4width scaled by 1000, so "0.5" becomes 500.
                if (ri == 0) { d_eff[ri] = 0 * imUnit; }
                else if (ri == (totalSliceN - 1)) { d_eff[ri] = 0 * imUnit; }
                else { d_eff[ri] = ILMath.tocomplex(1000 * frm1.str2dbl(SliceDiffDGV4width.Rows[0].Cells[ri].Value.ToString())); }
                // The reference slice is later chosen as the one with the largest width ×
                // rho_l_m_n product.
                lambda4dMaxTotal[ri] = ILMath.todouble(d_eff[ri]) * rho_peake_nmax_abs_sin_L[ri].rho_l_m_n;

                var ardVector = ILMath.todouble(d4Layers[ILMath.full, ri]);
                revCumulativeSumDx[ILMath.full, ri] = Extensions4FENVOVEL.CumSum<double>(ardVector, true);
                // The first loop fills 0–50% with integer division; for 4 slices the steps are 12,
                // 25, 37 and 50.
                frm2.button2DCalc.Text = $"{((ri + 1) * 50 / totalSliceN)}%\n completed";
                frm2.Refresh();
                progressPercent = 50;
            }
            #endregion
            // When no slice produced a peak, the button list receives null and the UI is restored
            // without further calculation.
            if (neffIndx.Count == totalSliceN)
            { 
                AddNeffRadioButton(null);
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                button2DCalc.Enabled = true;
                frm2.button2DCalc.Text = oldText;
                return; 
            }

            // maxLambdaInt receives the index of the maximum, not its value, and that index
            // becomes the reference slice rowIndx.
            ILArray<double> maxLambdaInt = 0;
            _ = ILMath.max(lambda4dMaxTotal, maxLambdaInt);
            int rowIndx = (int)(double)maxLambdaInt;
            ILArray<complex> zBest = 0 * imUnit;
            ILArray<double> absE2Best = 0;
            ILArray<complex> epsBest = 0 * imUnit;
            // zBest, absE2Best and epsBest are passed in to be filled; the next two calls read
            // them.
            n_lmn[rowIndx, ILMath.full] = AllLayersFields(((d4Layers[ILMath.full, rowIndx], nOfL4lyrs[ILMath.full, rowIndx])),
                                                    frm1.radio4p_pol.Checked,
                                                    n_eff[rowIndx],
                                                    rho_peake_nmax_abs_sin_L[rowIndx].maxRhoNum,
                                                    absE2Best, zBest, showPlots, numPoints4Lambda_dMaxTotal,
                                                    epsBest, 0, deltaardNdx);
            // The reference field intensity is resampled onto z4Max with exponential tails, using
            // the slice's total thickness and its two n_lmn values.
            linearAbsE2zBest = LinearAbsE2_expTails(zBest, absE2Best, z4Max, sumdN4totalSliceN[rowIndx], n_lmn[rowIndx, ILMath.full]);
            linearEpsZ[rowIndx, ILMath.full] = LinearEpsilon_tails(zBest, epsBest, z4Max, sumdN4totalSliceN[rowIndx]);
            ILArray<complex> dz = ILMath.tocomplex(dzN);
            // sumT is the ε-weighted intensity integral of the reference slice. Each tail adds
            // n²·|E|²/(2|Im n_lmn|), as an exponential tail integrates to. The last-layer index
            // pairs with the first intensity sample and n_lmn[,1], and the first-layer index pairs
            // with the last sample and n_lmn[,0]. sumT, denT and the per-slice terms must keep
            // this same pairing.
            var term1 = nOfL4lyrs[ILMath.end, rowIndx] * nOfL4lyrs[ILMath.end, rowIndx] * linearAbsE2zBest[0] / (ILMath.tocomplex(2 * ILMath.abs(ILMath.imag(n_lmn[rowIndx, 1]))));
            var term2 = nOfL4lyrs[0, rowIndx] * nOfL4lyrs[0, rowIndx] * linearAbsE2zBest[ILMath.end] / (ILMath.tocomplex(2 * ILMath.abs(ILMath.imag(n_lmn[rowIndx, 0]))));
            var term3 = dz * ILMath.sum(linearEpsZ[rowIndx, ILMath.full] * linearAbsE2zBest);
            // denT is the same integral without ε and serves as the normalising denominator.
            ILArray<complex> denT = linearAbsE2zBest[0] / (ILMath.tocomplex(2 * ILMath.abs(ILMath.imag(n_lmn[rowIndx, 1])))) +
                        linearAbsE2zBest[ILMath.end] / (ILMath.tocomplex(2 * ILMath.abs(ILMath.imag(n_lmn[rowIndx, 0])))) +
                        dz * ILMath.sum(linearAbsE2zBest);
            ILArray<complex> sumT = term1 + term2 + term3;
            for (int i = 0; i < totalSliceN; i++)
            {
                if (i != rowIndx)
                {
                    // zSlice is passed in to be filled by EpsilonProfile and then read by
                    // LinearEpsilon_tails.
                    ILArray<complex> zSlice = 0 * imUnit;
                    ILArray<complex> eps4OtherLayers = EpsilonProfile(((d4Layers[ILMath.full, i], nOfL4lyrs[ILMath.full, i])),
                                                                                zSlice, numPoints4Lambda_dMaxTotal);

                    linearEpsZ[i, ILMath.full] = LinearEpsilon_tails(zSlice, eps4OtherLayers,
                                                                z4Max, sumdN4totalSliceN[i]);
                    var term1L = nOfL4lyrs[ILMath.end, i] * nOfL4lyrs[ILMath.end, i] * linearAbsE2zBest[0] / (ILMath.tocomplex(2 * ILMath.abs(ILMath.imag(n_lmn[rowIndx, 1]))));
                    var term2R = nOfL4lyrs[0, i] * nOfL4lyrs[0, i] * linearAbsE2zBest[ILMath.end] / (ILMath.tocomplex(2 * ILMath.abs(ILMath.imag(n_lmn[rowIndx, 0]))));
                    var term3L = dz * ILMath.sum(linearEpsZ[i, ILMath.full] * linearAbsE2zBest);
                    // Every other slice reuses the reference field, so n_i² = n_ref² + (S_i −
                    // S_ref)/denT. For example, n_ref 3 and a difference of −0.6 give √8.4 ≈
                    // 2.898. This replaces the first-loop value, including for slices that had no
                    // peak.
                    n_eff[i] = ILMath.sqrt(n_eff[rowIndx] * n_eff[rowIndx] + (term1L + term2R + term3L) / denT - sumT / denT);
                }
            }
            //===================================================
            n_eff[rowIndx] = ILMath.tocomplex(ILMath.real(n_eff[rowIndx]));

            // The slice values are reversed and extended so they form a new layer stack, with
            // widths d_eff and indices n_eff, for the cross-slice search.
            var reversed_d_eff = Extensions4FENVOVEL.Reverse4IL<complex>(d_eff);
            var reversed_n_eff = Extensions4FENVOVEL.Reverse4IL<complex>(n_eff);
            d_eff = Extensions4FENVOVEL.Add2extDLayers<complex>(reversed_d_eff, deltaExtL);
            n_eff = Extensions4FENVOVEL.Add2extNLayers<complex>(reversed_n_eff);
            #endregion

            #region  Finding maximal index value. NBest have to be ~ the maximal (3rd) index. NeffIndx contains the NO index (Neff = 0) and we clear it.
            // The second search runs with the polarization flag inverted relative to the per-slice
            // searches.
            var rho_peake_nmax_abs_sin = FindNmaxAndAllRhoPeaks(((d_eff, n_eff)), !frm1.radio4p_pol.Checked, rho_nd, showPlots);
            if ((rho_peake_nmax_abs_sin != null) && (rho_peake_nmax_abs_sin.Length != 0))
            {
                #region Only Calculation part left:
                // Progress moves from 50% toward 100% across the entries; with 4 entries, j = 2
                // shows 50 + 2·50/4 = 75%.
                for (int j = 0; j < rho_peake_nmax_abs_sin.Length; j++)
                {
                    // An entry whose complex index is zero marks no mode.
                    ILArray<complex> m4clcxBst = ILMath.tocomplex(rho_peake_nmax_abs_sin[j].Item1) + imUnit * ILMath.tocomplex(rho_peake_nmax_abs_sin[j].Item3);

                    // Entries with zero complex index mark no mode and are removed; j steps back, so
                    // the entry that moves into slot j is checked as well.
                    if ((bool)(m4clcxBst == null) || (bool)(m4clcxBst == 0 * imUnit))
                    {
                        rho_peake_nmax_abs_sin = rho_peake_nmax_abs_sin.Where((val, idx) => idx != j).ToArray();
                        j--;
                    }

                    if ((rho_peake_nmax_abs_sin != null) && (rho_peake_nmax_abs_sin.Length != 0))
                    { frm2.button2DCalc.Text = $"{progressPercent + j * (100 - progressPercent) / rho_peake_nmax_abs_sin.Length}%\n completed"; frm2.Refresh(); }
                }
                #endregion
            }
            // May receive an empty array or null when the search returned nothing.
            AddNeffRadioButton(rho_peake_nmax_abs_sin);
            #endregion
            #endregion

            System.Windows.Forms.Cursor.Current = Cursors.Default;
            button2DCalc.Enabled = true;
            frm2.button2DCalc.Text = oldText;
        }
    }
}
