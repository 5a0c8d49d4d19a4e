/*
 * Lists the guided modes found for the current structure as radio buttons and, on request, turns
 * the chosen mode into a two-dimensional transverse intensity image. Each mode tuple travels in
 * control Tags: a radio button carries it, checking the button copies it to the field button's Tag
 * and enables that button, and clicking the field button reads it back. The click handler combines
 * a slice profile from AllLayersFields with the stored layer profile into an outer-product
 * intensity matrix. It then plots both profiles, computes the effective mode area and shows the
 * image with a layer-boundary mask. LayerThicknessCutoff separately estimates cutoff thicknesses
 * for one layer from its two neighbours.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ILNumerics;
using static _1DPC4all.P12;

using System.Runtime.CompilerServices;
using static ILNumerics.ILMath;
using static _1DPC4all.Extensions4FENVOVEL;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.DataVisualization.Charting;
using System.Runtime.ExceptionServices;
using ILNumerics.Drawing;
using System.Reflection.Emit;

namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        void AddNeffRadioButton((double nReal, double nImag, double rho, int Jm)[] rhoTuple4y) {
            // Every old button is disposed first, so repeated searches never stack buttons from
            // earlier runs in the panel.
            if (flowLayoutPanel4nEff.Controls != null && flowLayoutPanel4nEff.Controls.Count > 0) {
                while (flowLayoutPanel4nEff.Controls.Count > 0) {
                    flowLayoutPanel4nEff.Controls[0].Dispose(); // Dispose also takes it off the panel
                }
            }
            if (rhoTuple4y != null && rhoTuple4y.Length > 0) {
                var radioButtons = new RadioButton[rhoTuple4y.Length];
                groupBox4Neff.Text = rhoTuple4y.Length > 1 ? $"{rhoTuple4y.Length} modes found in range ρ=[{textBox4RhoMin.Text} ↔ {textBox4RhoMax.Text}]" : $"{rhoTuple4y.Length} mode found in range ρ=[{textBox4RhoMin.Text} ↔ {textBox4RhoMax.Text}]";
                int flPanelVertPos = 0;
                for (int ik = 0; ik < rhoTuple4y.Length; ik++) {
                    // L_e is the wavelength divided by 2πρ, then divided by 1000 for the μm label;
                    // for example λ=1550 and ρ=0.001 give about 246.7 μm.
                    var currLe = (frm1.str2dbl(frm1.textBox4Lambda.Text) / (2 * Math.PI * rhoTuple4y[ik].rho)) / 1000;
                    radioButtons[ik] = new RadioButton() {
                        Text = ($"N_eff = {rhoTuple4y[ik].nReal.ToString("0.######", CultureInfo.InvariantCulture)}; L_e = {currLe.ToString("0.##", CultureInfo.InvariantCulture)} μm"),
                        AutoSize = true,
                        Location = new System.Drawing.Point(1, 1 + flPanelVertPos),
                        Tag = rhoTuple4y[ik],
                    };
                    // The handler is attached before the last button is checked below, so that
                    // check runs the handler and enables the field button straight away.
                    radioButtons[ik].CheckedChanged += new System.EventHandler(radioButtonNeff_CheckedChanged);
                    flowLayoutPanel4nEff.Controls.Add(radioButtons[ik]);
                    flPanelVertPos += 80;
                }
                // The last mode in the array starts out selected.
                radioButtons[rhoTuple4y.Length - 1].Checked = true;
            } else {
                groupBox4Neff.Text = $"No modes found in range ρ=[{textBox4RhoMin.Text} ↔ {textBox4RhoMax.Text}]";
            }
        }
        void radioButtonNeff_CheckedChanged(object sender, EventArgs e) {
            RadioButton realeventSender = (RadioButton)sender;
            // Unchecking also raises CheckedChanged, so only the newly checked button's tuple is
            // passed on.
            if (realeventSender.Checked) {
                var mode = ((double nReal, double nImag, double rho, int Jm))realeventSender.Tag;
                button4E2xу.Tag = mode;
                button4E2xу.Enabled = true;
                flowLayoutPanel4nEff.Enabled = true;
            }
        }
        void button4E2xу_Click(object sender, EventArgs e) {
            bool isRedHot = false;
            // Alt held at click time picks the alternative (red-hot) colour map in the image viewer.
            if (ModifierKeys == Keys.Alt) { isRedHot = true; }
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            var rhoTuple = ((double nReal, double nImag, double rho, int Jm))((Button)sender).Tag;

            ILArray<double> absE2Slices = 0d;
            ILArray<complex> zSlices = 0d * imUnit;
            int maxN = rhoTuple.Jm;
            // The complex index handed to the field solver takes nReal as its real part and the
            // mode's rho as its imaginary part.
            var n2Use = tocomplex(rhoTuple.nReal) + imUnit * tocomplex(rhoTuple.rho);
            AllLayersFields((d_eff, n_eff), !frm1.radio4p_pol.Checked,
                n2Use, maxN, absE2Slices, zSlices, false,
                Math.Min(300, numDispPointsAsMinYpoints), null, 0, 0);

            ILArray<double> z4MaxRes = todouble(zSlices);
            ILLogical logiDx4E2xY = (ILLogical)true;
            // The mask returned for the slice coordinates is reused to pick the matching columns
            // of the slice intensity, so both stay the same length.
            ILArray<double> z4MaxResRemoved = Extensions4FENVOVEL.RemoveAdjacentDuplicates(z4MaxRes, logiDx4E2xY);
            ILArray<double> absE2y = absE2Slices[0, logiDx4E2xY];

            ILArray<double> linearAbsE2zDbl = todouble(linearAbsE2zBest);
            ILLogical logiDx4Layers = (ILLogical)true;
            ILArray<double> z4MaxRemoved = Extensions4FENVOVEL.RemoveAdjacentDuplicates(z4Max, logiDx4Layers);
            ILArray<double> linearAbsE2zSelected = linearAbsE2zDbl[0, logiDx4Layers];

            // The reversed layer profile is repeated once per slice row, and multiplying it
            // elementwise by the slice profile gives I(y,x) as a product of the two
            // one-dimensional intensities.
            ILArray<double> linearAbsE2z4Matrix = repmat(Extensions4FENVOVEL.Reverse4IL(linearAbsE2zSelected), new int[] { absE2y.Length, 1 });
            ILArray<double> aE2xy = multiplyElem(linearAbsE2z4Matrix, absE2y.Reshape(absE2y.Length));

            // Running sums of the reversed thicknesses mark the slice boundaries, which are then
            // mapped to positions on the deduplicated slice grid.
            ILArray<double> cumSum4d_eff = Extensions4FENVOVEL.CumSum<double>(todouble(Extensions4FENVOVEL.Reverse4IL(d_eff)), false);
            ILArray<int> slicesEdgeIndicesY = Extensions4FENVOVEL.EdgeIndexesFor(cumSum4d_eff, z4MaxResRemoved);

            // Builds an integer image the size of aE2xy in which 1 marks drawn layer and slice
            // boundaries; any exception during indexing yields null instead of a mask.
            int[,] Mask4Layers() {
                try {
                    ILArray<int> layerEdgeIndices = ILMath.zeros<int>(revCumulativeSumDx.S);
                    ILArray<int> Mask4Slices = ILMath.zeros<int>(aE2xy.S);
                    ILArray<int> yMaskNow = Mask4Slices.S[1] - 1;
                    // Loops over the first d_eff.Length - 2 columns of revCumulativeSumDx, one per
                    // slice, so with fewer than three entries in d_eff nothing is marked.
                    for (int layerXInd = d_eff.Length - 2, ip = 0; ip < layerXInd; ip++) {
                        ILArray<double> revSumDxNow = revCumulativeSumDx[ILMath.full, ip];
                        layerEdgeIndices[ILMath.full, ip] = Extensions4FENVOVEL.EdgeIndexesFor(revSumDxNow, z4MaxRemoved);
                        // Edge indices are flipped against the last column index so that they
                        // count from the opposite side of the image.
                        ILArray<int> layerStartOrEnd = yMaskNow - layerEdgeIndices[ILMath.r(1, ILMath.end - 2), ip];
                        ILArray<int> slicesStart = slicesEdgeIndicesY[ip], slicesEnd = slicesEdgeIndicesY[ip + 1];

                        // Offsets from -2 to 2 draw each layer boundary five pixels wide across
                        // this slice's rows.
                        foreach (var extd in new int[] { 0, -1, -2, 1, 2 }) {
                            Mask4Slices[ILMath.r(slicesStart, slicesEnd), layerStartOrEnd + extd] = 1;
                        }
                        // From the second slice on, a short vertical segment joins each boundary's
                        // position in the previous slice to its position in this one, unless that
                        // spot is already marked.
                        if (ip != 0) {
                            for (int ij = 1; ij < layerEdgeIndices.Size[0] - 2; ij++) {
                                ILArray<int> layerY = (yMaskNow - layerEdgeIndices[ij, ip]);
                                if (Mask4Slices[slicesStart - 1, layerY] != 1) {
                                    ILArray<int> layerFromPrevX = (yMaskNow - layerEdgeIndices[ij, ip - 1]);
                                    ILArray<int> layerNow = (yMaskNow - layerEdgeIndices[ij, ip]);
                                    // The joining segment is three pixels wide, around
                                    // slicesStart.
                                    foreach (var extd in new int[] { 0, -1, 1 }) {
                                        ILArray<int> slicesExtd = slicesStart + extd;
                                        Mask4Slices[slicesExtd, ILMath.r(Math.Min(layerFromPrevX.ToSystem()[0], layerNow.ToSystem()[0]), max(layerFromPrevX, layerNow))] = 1;
                                    }
                                }
                            }
                        }
                    }
                    return frm0.ILArrayToSystemMatrix<int>(Mask4Slices);
                } catch (Exception) {
                    return null;
                }
            }
            Dictionary<string, string> ChartNames = new Dictionary<string, string>();
            ChartNames.Add("nameY", "n or k");
            ChartNames.Add("nameX", "λ or λ");
            ChartNames.Add("color", "Red or Blue");

            string titleFrmAux = "Field intensity distributions in the transverse (x-y) plane";
            frm4plot1 = new FormAuxImages(titleFrmAux);
            frm4plot1.Show();
            // Plot positions are the deduplicated layer coordinates negated and shifted by
            // deltaExtL.
            ILArray<double> offsetXPlotAreaLayers = -z4MaxRemoved + todouble(deltaExtL);

            ChartNames["nameY"] = "I(x) [distribution along Layers]";
            ChartNames["nameX"] = "x, nm";
            ChartNames["color"] = "RoyalBlue";
            frm3.PlotInChart(Extensions4FENVOVEL.Reverse4IL(offsetXPlotAreaLayers), linearAbsE2zSelected, ChartNames, frm4plot1.splitContainer.Panel1);

            ChartNames["nameY"] = "I(y) [distribution along Slices]";
            ChartNames["nameX"] = "y, nm";
            ChartNames["color"] = "MediumVioletRed";
            frm3.PlotInChart(z4MaxResRemoved, absE2y, ChartNames, frm4plot1.splitContainer.Panel2);

            frm4plot1.Refresh();

            // Grid steps come from the first two points of each coordinate array, so both are
            // taken as evenly spaced with at least two points.
            ILArray<double> abs_dx = z4Max[1] - z4Max[0];
            ILArray<double> abs_dy = z4MaxResRemoved[1] - z4MaxResRemoved[0];
            double sEffmkm = ModeEffectiveArea(aE2xy, abs_dx, abs_dy);
            var Mask4Lrs = Mask4Layers();
            // Extents array for the image: entries 0 and 2 hold the end and start of the layer
            // axis, 3 and 5 the start and end of the slice axis, and 1 and 4 stay zero.
            ILArray<double> yxS4Rect = zeros<double>(1, 6);
            yxS4Rect[2] = offsetXPlotAreaLayers[0];
            yxS4Rect[0] = offsetXPlotAreaLayers[end];
            yxS4Rect[3] = z4MaxResRemoved[0];
            yxS4Rect[5] = z4MaxResRemoved[end];
            double[] yxS4RectArray = yxS4Rect.ToSystem();
            frm3.splitContainer.Visible = false;
            // Any earlier image chart is removed so that the lookup by this key after the new
            // image is shown finds only the new chart.
            if (frm3.Controls.ContainsKey("chart4DispImg")) {
                frm3.Controls["chart4DispImg"].Dispose(); // Dispose also takes it off the form
            }
            // The size check runs only after the mask and effective area have been computed;
            // declining drops the references, forces a full blocking collection and returns
            // without showing the image.
            if (IsArrayTooLarge<double>(aE2xy.Size)) {
                var result = MessageBox.Show($"The image array is too large: {aE2xy.Size[0]}x{aE2xy.Size[1]}\n" +
                  "Are you sure you want to try to image this?",
                  "Continue with/without visualization",
                  MessageBoxButtons.YesNo,
                  MessageBoxIcon.Question);
                if (result == DialogResult.Yes) {
                    MessageBox.Show("Fortune favors the bold");
                } else {
                    //Force garbage collect
                    aE2xy = null;
                    Mask4Lrs = null;
                    GC.Collect(2, GCCollectionMode.Forced, true);
                    GC.WaitForPendingFinalizers();
                    return;
                }
            }
            var isYreversed = false;
            frm0.ShowImageInNewForm($"I(y,x), S_eff={sEffmkm.ToString("0.##", CultureInfo.InvariantCulture)} μm²",
                (z4MaxResRemoved, offsetXPlotAreaLayers, aE2xy, Mask4Lrs), isRedHot, yxS4RectArray, frm3, isYreversed);
            var chart1 = frm3.Controls[frm3.Controls.IndexOfKey("chart4DispImg")] as Chart;
            chart1.ChartAreas[0].AxisX.Title = "y, nm";
            chart1.ChartAreas[0].AxisY.Title = "x, nm";
            chart1.ChartAreas[0].AxisX.TitleFont = new Font("Unicode", 14F);
            chart1.ChartAreas[0].AxisY.TitleFont = new Font("Unicode", 14F);
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            frm0.step3ToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Multiplies the element count by the marshalled size of T and compares with a
        /// 1,000,000,000-byte limit; a 20000×10000 double array is 1.6e9 bytes, so it counts as too
        /// large.
        /// </summary>
        public bool IsArrayTooLarge<T>(ILSize size) {
            int typeSize = Marshal.SizeOf(typeof(T));
            long totalSizeInBytes = size.NumberOfElements * typeSize;
            long memoryLimit = 1000000000;

            return totalSizeInBytes > memoryLimit;
        }
        /// <summary>
        /// Effective area is dx·dy·(ΣP)²/ΣP², with the nested sums reducing the matrix to a scalar,
        /// and the 1E-06 factor converting nm² to μm². A uniform P over N points gives N·dx·dy.
        /// </summary>
        double ModeEffectiveArea(ILInArray<double> P4in, ILInArray<double> dx4in, ILInArray<double> dy4in) {
            using var pin2 = ILScope.Enter(P4in, dx4in, dy4in);
            ILArray<double> P4 = P4in;
            ILArray<double> dx = dx4in;
            ILArray<double> dy = dy4in;
            ILArray<double> sumP_x = sum(sum(P4, -1), -1);
            ILArray<double> sumP2_x = sum(sum(multiplyElem(P4, P4), -1), -1);
            return (dx * dy * sumP_x * sumP_x / sumP2_x * 1E-06).ToSystem()[0];
        }


        /// <summary>
        /// Returns the cutoff thickness of layer layerN3, or all three candidates when isM3return
        /// is set. The layer must have a neighbour on each side, so layerN3 must lie between 1 and
        /// the last index minus 1.
        /// </summary>
        ILRetArray<complex>
            LayerThicknessCutoff(
            ILInArray<complex> dFinal4in, ILInArray<complex> nFinal4in,
            int layerN3, bool isM3return = false) {
            using var pin2 = ILScope.Enter(dFinal4in, nFinal4in);
            ILArray<complex> dFinal = dFinal4in;
            ILArray<complex> nFinal = nFinal4in;
            // Mode orders 0, 1 and 2.
            ILArray<complex> mOrders = ILMath.counter<complex>(0d, 1d, 3);
            ILArray<complex> nNeighbours = zeros<complex>(2, 1);
            ILArray<complex> dCutCandidates = zeros<complex>(mOrders.Length, nNeighbours.Length);
            ILArray<complex> mTreshR = zeros<complex>(mOrders.Length, 1);
            nNeighbours[0] = nFinal[layerN3 - 1];
            nNeighbours[1] = nFinal[layerN3 + 1];
            (ILArray<complex> k3L, ILArray<complex> k3y) = d30_k3ofLayer(dFinal, nFinal, layerN3, nNeighbours, tocomplex(frm1.str2dbl(frm1.textBox4Lambda.Text)), frm1.radio4p_pol.Checked);

            for (int ia = 0; ia < mOrders.Length; ia++) {
                for (int ib = 0; ib < nNeighbours.Length; ib++) {
                    // The candidate thickness for order m against one neighbour is π·m / k3y +
                    // k3L, using that neighbour's values from d30_k3ofLayer.
                    dCutCandidates[ia, ib] = (tocomplex(ILMath.pi) * mOrders[ia]) / k3y[ib] + k3L[ib];
                }
            }

            // For each neighbour, the mean absolute real part over the three candidates is divided
            // by the mean absolute imaginary part; the neighbour whose candidates are relatively
            // more real is kept.
            var realsMeanDelta_a = ILMath.mean(abs(ILMath.real(dCutCandidates[full, 0])), -1) / ILMath.mean(abs(ILMath.imag(dCutCandidates[full, 0])), -1);
            var realsMeanDelta_b = ILMath.mean(abs(ILMath.real(dCutCandidates[full, 1])), -1) / ILMath.mean(abs(ILMath.imag(dCutCandidates[full, 1])), -1);
            if ((realsMeanDelta_a > realsMeanDelta_b)) {
                mTreshR = dCutCandidates[full, 0];
            } else {
                mTreshR = dCutCandidates[full, 1];
            }
            if (isM3return) { return mTreshR; }
            // Candidates with a negative real part are set to double.MaxValue so the minimum
            // search below can never choose them.
            for (int i2R = 0; i2R < mTreshR.Length; i2R++) {
                if (ILMath.real(mTreshR[i2R]) < 0) {
                    mTreshR[i2R] = tocomplex(double.MaxValue);
                }
            }
            ILArray<double> d32Index2R = 0d;
            // min writes the position of the smallest real part into d32Index2R, and that position
            // selects the returned complex candidate.
            var dy32min = min(ILMath.real(mTreshR), d32Index2R, -1);
            return mTreshR[d32Index2R];
        }
    }
}
