using ILNumerics;

namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// T(ρ) of the stack (d, n) at Step 1's λ, its peaks (FindAllPeaks: refined ρ, index, width)
        /// and, as the int, the inner layer of largest Re n, which the callers pass on as maxN.
        /// </summary>
        public (double, double, double, int)[] FindNmaxAndAllRhoPeaks((ILInArray<complex> d, ILInArray<complex> n) d4in, bool isPol_p, ILInArray<double> rho, bool isConsole)
        {
            using var scope = ILScope.Enter(d4in.d, d4in.n, rho);
            ILArray<complex> d = d4in.d, n = d4in.n;
            ILArray<double> rhoA = rho;
            ILArray<double> lambda = P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text);
            var peaks = FindAllPeaks(rhoA, P12.frm3.CalculateToutR<double>(lambda, rhoA, d, n, isPol_p), isConsole: isConsole);
            ILArray<double> nMaxIndex = 0.0;
            ILMath.max(ILMath.real(n[ILMath.r(1, ILMath.end - 1)]), nMaxIndex);
            for (int i = 0; i < peaks.Length; i++) peaks[i].Item4 = (int)(double)nMaxIndex + 1;
            return peaks;
        }
    }
}
