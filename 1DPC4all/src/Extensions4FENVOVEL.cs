using ILNumerics;
using ILNumerics.Exceptions;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ILNumerics.ILMath;
using Constants = System.Double;  // see "Constants.cs" file in project
using Real = System.Double;
using Int4 = System.Int32;
using UInt4 = System.UInt32;
using LInt = System.Int64;
using ULint = System.UInt64;  // для char это будет тоже 64bit, а 32bitный char - не должен быть
using ILNumerics.Drawing;
using System.Drawing;
using System.Reflection;

namespace _1DPC4all
{
    // методы расширения для ILNumerics
    internal static class Extensions4FENVOVEL
    {
        public static T[] ToSystem<T>(this ILArray<T> A)
        {
            using (ILScope.Enter(A))
            {
                if (object.Equals(A, null))
                    throw new ArgumentException("A may not be null");
                if (!A.IsMatrix)
                    throw new ArgumentException("Matrix expected");
                // Buffer.BlockCopy counts bytes, so the length is the element count times the
                // unmanaged size of T, and T must be a primitive type or BlockCopy throws.
                // Elements come out in the array's internal storage order.
                T[] ret = (T[])System.Array.CreateInstance(typeof(T), A.Length);
                Buffer.BlockCopy(A.GetArrayForRead(), 0,
                  ret, 0,
                  Marshal.SizeOf(typeof(T)) * A.Length);
                return ret;
            }
        }

        public static T[] ToSystem<T>(this ILRetArray<T> A)
        {
            using (ILScope.Enter(A))
            {
                if (object.Equals(A, null))
                    throw new ArgumentException("A may not be null");
                if (!A.IsMatrix)
                    throw new ArgumentException("Matrix expected");
                T[] ret = (T[])System.Array.CreateInstance(typeof(T), A.Length);
                Buffer.BlockCopy(A.GetArrayForRead(), 0,
                  ret, 0,
                  Marshal.SizeOf(typeof(T)) * A.Length);
                return ret;
            }
        }


        public static ILRetArray<T> Reverse4IL<T>(this ILArray<T> A)
        {
            using (ILScope.Enter(A))
            {
                if (object.Equals(A, null))
                    throw new ArgumentException("A may not be null");
                if (!A.IsMatrix)
                    throw new ArgumentException("Matrix expected");

                int numOfNonSingletonDims = A.Size.NonSingletonDimensions; // - Сhoose this number flaxibly to comply with the dimension of A !!!

                if (A.Size.NumberOfDimensions > 2)
                {
                    throw new ILArgumentException("dimension parameter out of range! [>2] - а мы работаем только с 1D и 2D массивами");
                }

                // Work on a copy so the caller's array is left unchanged.
                ILArray<T> A_rev = (ILArray<T>)A.C;
                int i = 0;
                // With two non-singleton dimensions the rows are swapped whole, so j starts at the
                // last row. For a vector, which can be 1 x N or N x 1, j starts at the last
                // element and the linear index is used. A scalar gives j = 0 and nothing is
                // swapped.
                int j = numOfNonSingletonDims == 2 ? A_rev.Size[0] - 1 : A_rev.Length - 1; /// to make it work also for 2D arrays, with N x 1 size!!!

                if (numOfNonSingletonDims == 2)
                {
                    for (; i < j; i++, j--)
                    {
                        var temp = A_rev[i, full];
                        A_rev[i, full] = A_rev[j, full];
                        A_rev[j, full] = temp;
                    }
                    return A_rev;
                }
                while (i < j)
                {
                    var temp = A_rev[i];
                    A_rev[i] = A_rev[j];
                    A_rev[j] = temp;
                    i++;
                    j--;
                }
                return A_rev;
            }
        }


        /// <summary>
        /// https://ilnumerics.net/doc/html/ec6fb6ae-578b-9124-a761-fa39c5a8db73.htm
        /// -  Copying Information 
        /// The ILArray class itself provides implicit copy support: 
        /// a copy of an array (b) is made automatically when such array (a) is assigned to another location:
        /// "                 b = a.C; "   and "                b        =       a.    C "     are Equivalent
        /// When the target array b is a non-local array the copying behavior is very different: 
        /// If you want to copy a specific array to some index vector use the dot operator ( .)
        /// on the non-local array with the source array a as an argument:
        /// b[…] .    C              = a;
        /// This transfers all data of the array a to the specified non-local array b.
        /// The member function: 
        /// b    .    C    =    a;           is called by the ILArray indexer..
        /// When assigning to non-local arrays the left hand side always is evaluated first!
        /// That means, in this case, b[...] is evaluated and the .C member function of the target is called on the evaluated values.
        ///          In this case, the matrix a is transferred to b, replacing all corresponding elements. 
        ///          The transfer is equivalent to a call of the `b.SetValue`(a) indexer member function. 
        ///          Dimensions of a must match the selection in the target b.
        /// </summary>
        public static ILRetArray<T> Add2extDLayers<T>(this ILArray<T> dArray, ILArray<T> deltaL)
        {
            using (ILScope.Enter(dArray))
            {
                if (object.Equals(dArray, null))
                    throw new ArgumentException("A may not be null");
                if (!dArray.IsMatrix)
                    throw new ArgumentException("Matrix expected");
                else
                {
                    // The result has two more elements than dArray, one extra outer layer at each
                    // end.
                    ILArray<T> dArray_2Layers = (ILArray<T>)zeros<T>(dArray.Length + 2);

                    // The original layers go to positions 1..n. Positions 0 and n+1 then repeat
                    // the first and last layer.
                    dArray_2Layers[r(1, dArray.Length)] = dArray.C;
                    dArray_2Layers[0] = dArray[0].C;
                    dArray_2Layers[dArray_2Layers.Length - 1] = dArray[dArray.Length - 1].C;
                    // This must come after the copy above, or the copy would overwrite it. The
                    // inner layers at positions 1 and n are replaced by deltaL, so [a,b,c] with
                    // deltaL x becomes [a,x,b,x,c].
                    dArray_2Layers[1] = deltaL;  // set d layers to a value of deltaL
                    dArray_2Layers[dArray_2Layers.Length - 2] = deltaL;

                    return dArray_2Layers;
                }
            }
        }



        public static ILRetArray<T> Add2extNLayers<T>(this ILArray<T> nArray)
        {
            using (ILScope.Enter(nArray))
            {
                if (object.Equals(nArray, null))
                    throw new ArgumentException("A may not be null");
                if (!nArray.IsMatrix)
                    throw new ArgumentException("Matrix expected");
                else
                {
                    // Same padding as Add2extDLayers, but no layer is replaced: [a,b,c] becomes
                    // [a,a,b,c,c].
                    ILArray<T> nArray_2Layers = (ILArray<T>)zeros<T>(nArray.Length + 2);
                    nArray_2Layers[r(1, nArray.Length)] = nArray.C;
                    nArray_2Layers[0] = nArray[0].C;  // extend the top with one extra layers
                    nArray_2Layers[nArray_2Layers.Length - 1] = nArray[nArray.Length - 1].C;

                    return nArray_2Layers; 
                }
            }
        }

        // Since   all variable types apart from System numerics and decimal and already defined as types that implement IComparable
        // because they need to be primitives to be indexed with these methods, and also because it reflects the orders in which data
        // is most commonly indexed for sorts and things; so might as well just reuse the IComparable method to shorten and reuse the code
        public static T Clamp<T>(this T input, T minLimit, T maxLimit) where T : IComparable<T>
        {
            // If minLimit is greater than maxLimit, inputs below minLimit give minLimit and all
            // others give maxLimit.
            if (input.CompareTo(minLimit) < 0)
                return minLimit;
            else if (input.CompareTo(maxLimit) > 0)
                return maxLimit;
            else
                return input;
        }
        public static int ClampMinMax(int input, int minLimit, int maxLimit)
        {
            // If minLimit is greater than maxLimit, maxLimit wins because Min is applied last.
            return (Math.Min(Math.Max(input, minLimit), maxLimit));
        }


        public static void InvokeIfRequired(this Control control, System.Windows.Forms.MethodInvoker action)
        {
            // A null or hidden control drops the action silently, so no screen updates are queued
            // for a tab that is not shown.
            if (control?.Visible == true)  // чтобы обновлялось в визуализации только тогда, когда вкладка открыта
            {
                if (control.InvokeRequired)
                {
                    // BeginInvoke queues the action on the UI thread and returns without waiting
                    // for it.
                    control.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Helper methods, to account for potencial controls's text truncates into maximum length possible, as specified in winforms designer settings
        /// </summary>
        public static string TruncateLongString(this string str, int maxLength)
        {
            // Null and empty strings are returned as they are. A negative maxLength makes
            // Substring throw.
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return str.Substring(0, Math.Min(str.Length, maxLength));
        }


        public static ILRetArray<T> CumSum<T>(this ILArray<T> dArray, bool forReversedArray = false)   // функция расширения что мы добавляем к массиву dArray_spaced_sqrtDist_RV
        {
            using (ILScope.Enter(dArray))
            {
                if (object.Equals(dArray, null))
                    throw new ArgumentException("A may not be null");
                else
                {
                    ILArray<T> dlSum = (ILArray<T>)zeros<T>(dArray.Length);
                    // The reversed sum adds up from the end: dlSum[k] holds the total of the last
                    // k+1 elements, so [1,2,3] gives [3,5,6].
                    if (forReversedArray == true)
                    {
                        ILArray<T> dlSum_accumulated = (ILArray<T>)zeros<T>(1);
                        for (int i = dArray.Length - 1; i >= 0; i--)
                        {
                            dlSum_accumulated = (ILArray<T>)(dlSum_accumulated + dArray[i]);
                            dlSum[dArray.Length - 1 - i] = dlSum_accumulated;
                        }
                    }
                    else
                    {
                        // The forward sum gives the running total from the start, so [1,2,3] gives
                        // [1,3,6].
                        dlSum[0] = dArray[0];
                        for (int i = 1; i < dArray.Length; i++)
                            dlSum[i] = dlSum[i - 1] + dArray[i];
                    }
                    return dlSum;
                }
            }
        }


        public static ILRetArray<int> EdgeIndexesFor(this ILArray<Real> dArrayWithEdges4in, ILArray<Real> xGrid4in)
        {
            using (ILScope.Enter(dArrayWithEdges4in, xGrid4in))
            {
                ILArray<Real> d_Boundaries = dArrayWithEdges4in;

                ILArray<Real> x_Grid = xGrid4in;

                ILArray<int> edgeIndexes = (ILArray<int>)zeros<int>(d_Boundaries.Length);
                
                for (int i = 0; i < d_Boundaries.Length; i++)
                {
                    // This counts the grid points that are not greater than the boundary, minus
                    // one. For an ascending grid that is the index of the last grid point at or
                    // below the boundary. With grid [0,1,2] and boundary 1.5 the count is 2, so
                    // the index is 1. A boundary below the whole grid gives -1.
                    ILLogical temp = ge(d_Boundaries[i], x_Grid);
                    edgeIndexes[i] = sum(toint32(temp),-1) -  1; // counts numbers of TRUE values, and subtracts 1 to get the last index
                }
                return edgeIndexes;
            }
        }
        

        // -------------------------------------------------------------------------------------------------------------------------------
        public static ILRetArray<Real> RemoveAdjacentDuplicates(this ILArray<Real> Arr4in, ILLogical out_mask = null)
        {
            using (ILScope.Enter(Arr4in))
            {
                // эта процедура делает такой же авто-сдвиг вектора вдоль его размерности, который сам себя затирает, как и в функции heaviside
                ILArray<Real> Arr = Arr4in;
                // Both slices index row 0, so Arr is treated as a row vector. LookingBackWard is
                // Arr shifted by one against itself (its first element repeated).
                ILArray<Real> LookingBackWard = Arr.C;  // looking backward
                LookingBackWard[0, r(1, end)] = Arr[0, r(0, end - 1)];

                // mask[k] is true when element k differs from element k-1 and mask[0] is true, so
                // the mask has Arr's length and the first of equal neighbours is kept.
                ILLogical mask = neq(Arr, LookingBackWard);
                mask[0] = true;
               
                // When out_mask is given, it receives the mask through .a, so the caller's
                // variable keeps it after the scope ends.
                if (!isnull(out_mask))
                {
                    out_mask.a = mask;
                }
                
                return Arr[0, mask];
            }
        }

        public static ILRetArray<complex> RemoveAdjacentDuplicates(this ILArray<complex> Arr4in, ILLogical out_mask = null)       // данная функция идентична предыдущей, только работает с complex значениями, а не Real
        {
            using (ILScope.Enter(Arr4in))
            {
                // эта процедура делает такой же авто-сдвиг вектора вдоль его размерности, который сам себя затирает, как и в функции heaviside
                ILArray<complex> Arr = Arr4in;
                // Same shifted comparison as the Real overload. Complex values count as equal only
                // when both the real and the imaginary parts match.
                ILArray<complex> LookingBackWard = Arr.C;  // looking backward
                LookingBackWard[0, r(1, end)] = Arr[0, r(0, end - 1)];

                ILLogical mask = neq(Arr, LookingBackWard);
                mask[0] = true;

                if (!isnull(out_mask))
                {
                    out_mask.a = mask;
                }
                
                return Arr[0, mask];
            }
        }
    }
}
