/*
 * Collects named double and int32 arrays through the indexer and writes them as a level 5
 * MAT-file. Write emits the fixed 128-byte header and then one miMATRIX element per stored
 * variable, in list order. Element builds each element in memory first, so the outer tag can carry
 * its byte length. Tag, Dims, Name and Pad write the 8-byte tags and the zero padding that keep
 * every subelement on an 8-byte boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ILNumerics
{
    // Writes MAT-file version 5 (little endian, uncompressed): real double and int32 arrays.
    public sealed class ILMatFile : IDisposable
    {
        /// <summary>
        /// Data type codes used in element tags, and the array class codes written into the array
        /// flags subelement.
        /// </summary>
        const int miINT8 = 1, miINT32 = 5, miUINT32 = 6, miDOUBLE = 9, miMATRIX = 14;
        const int mxDOUBLE_CLASS = 6, mxINT32_CLASS = 12;

        /// <summary>
        /// Name and array pairs, written out in this order.
        /// </summary>
        readonly List<KeyValuePair<string, ILBaseArray>> vars = new List<KeyValuePair<string, ILBaseArray>>();

        public ILBaseArray this[string name]
        {
            set
            {
                if (!(value is ILDenseArray<double>) && !(value is ILDenseArray<int>))
                    throw new ArgumentException("only double and int32 arrays can be written");
                // Assigning a name again drops its earlier entry and appends the new one. Each
                // name is therefore written once, at the position of its latest assignment.
                vars.RemoveAll(v => v.Key == name);
                vars.Add(new KeyValuePair<string, ILBaseArray>(name, value is ILDenseArray<double> d ? (ILBaseArray)d.C : ((ILDenseArray<int>)value).C));
            }
        }

        public void Write(string path)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                string text = "MATLAB 5.0 MAT-file, Platform: " + Environment.OSVersion.Platform + ", Created on: "
                    + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // 116 bytes of text (padded with spaces or cut), 8 subsystem bytes, 2 version
                // bytes and 2 endian bytes make up the 128-byte header.
                w.Write(Encoding.ASCII.GetBytes(text.PadRight(116).Substring(0, 116)));
                w.Write(new byte[8]);          // no subsystem data
                w.Write((short)0x0100);        // version
                w.Write((byte)'I'); w.Write((byte)'M');
                foreach (var v in vars) w.Write(Element(v.Key, v.Value));
            }
        }

        /// <summary>
        /// The body goes into m first because the miMATRIX tag in front of it needs the body's
        /// length. The body holds the flags (class code and a zero word), the dimensions, the name
        /// and the real data.
        /// </summary>
        static byte[] Element(string name, ILBaseArray a)
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            int[] dims;
            if (a is ILDenseArray<double> d)
            {
                dims = d.Dims;
                // Array flags form an 8-byte miUINT32 subelement whose first word is the class
                // code.
                Tag(w, miUINT32, 8); w.Write(mxDOUBLE_CLASS); w.Write(0);
                Dims(w, dims); Name(w, name);
                // Doubles take 8 bytes each, so this data already ends on an 8-byte boundary and
                // needs no Pad.
                Tag(w, miDOUBLE, d.Length * 8);
                foreach (double x in d.Data) w.Write(x);
            }
            else
            {
                var i = (ILDenseArray<int>)a;
                dims = i.Dims;
                Tag(w, miUINT32, 8); w.Write(mxINT32_CLASS); w.Write(0);
                Dims(w, dims); Name(w, name);
                Tag(w, miINT32, i.Length * 4);
                foreach (int x in i.Data) w.Write(x);
                // Int32 data is padded to 8 bytes: 3 values take 12 bytes and get 4 zero bytes.
                Pad(w, i.Length * 4);
            }
            w.Flush();
            var r = new MemoryStream();
            var wr = new BinaryWriter(r);
            Tag(wr, miMATRIX, (int)m.Length);
            wr.Write(m.ToArray());
            wr.Flush();
            return r.ToArray();
        }

        static void Tag(BinaryWriter w, int type, int bytes) { w.Write(type); w.Write(bytes); }
        /// <summary>
        /// Writes zero bytes from the given count up to the next multiple of 8. For example, 12
        /// gets 4 bytes and 16 gets none.
        /// </summary>
        static void Pad(BinaryWriter w, int bytes) { for (int k = bytes; k % 8 != 0; k++) w.Write((byte)0); }

        static void Dims(BinaryWriter w, int[] dims)
        {
            Tag(w, miINT32, dims.Length * 4);
            foreach (int x in dims) w.Write(x);
            Pad(w, dims.Length * 4);
        }

        static void Name(BinaryWriter w, string name)
        {
            // The name is stored as UTF-8 bytes in an miINT8 subelement padded to 8, so a 5-byte
            // name gets 3 zero bytes.
            byte[] b = Encoding.UTF8.GetBytes(name);
            Tag(w, miINT8, b.Length);
            w.Write(b);
            Pad(w, b.Length);
        }

        public void Dispose() { }
    }
}
