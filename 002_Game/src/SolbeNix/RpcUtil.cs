/*
 * Packs typed values into an rpc.Rpc message and reads them back out. An rpc.Rpc holds one list
 * per wire type (uint32, sint32, uint64, sint64, double, string), and every push appends exactly
 * one entry to the matching list: a scalar becomes a one-element entry, and an array becomes one
 * entry holding all its elements. A pop reads by the entry's position within that type's list, so
 * writer and reader must agree on the per-type order of pushes. Raw byte arrays and ASCII-encoded
 * strings share the string list. RpcDebug holds helpers that turn typed argument lists into
 * bracketed text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TitanUtil;
using System.Text;

namespace SolbeNix
{

    // RPC 辅助接口
    public static class RpcDebug
    {        
        /// <summary>
        /// Each converter turns one element into text for assemble_args. The numeric ones use
        /// ToString with the current culture, so under some locales a double prints with a comma as
        /// its decimal separator.
        /// </summary>
        private static Converter<uint, string> uint_cast   = (v) => { return v.ToString(); };
        private static Converter<int, string> int_cast     = (v) => { return v.ToString(); };
        private static Converter<ulong, string> ulong_cast = (v) => { return v.ToString(); };
        private static Converter<long, string> long_cast   = (v) => { return v.ToString(); };
        private static Converter<double, string> double_cast = (v) => { return v.ToString(); };
        /// <summary>
        /// BitConverter.ToString renders bytes as hyphen-separated hex pairs; for example, the
        /// bytes 0x01 and 0xAB become "01-AB".
        /// </summary>
        private static Converter<byte[], string> byte_cast = (v) => { return BitConverter.ToString(v); };
        private static string OutputEmptyArgument = "<Empty Argument>";
        /// <summary>
        /// Converts every element with f and joins the results inside brackets, so a
        /// List&lt;uint&gt; of 1, 2, 3 gives "[ 1, 2, 3 ]". An empty list returns the placeholder
        /// text instead, and a null list throws when t.Count is read.
        /// </summary>
        private static string assemble_args<T>(List<T> t, Converter<T, string> f)
        {
            if (t.Count == 0)
                return OutputEmptyArgument;
            StringBuilder sb = new StringBuilder("[ ");
            sb.Append(string.Join(", ", t.ConvertAll<string>(f).ToArray()));
            sb.Append(" ]");
            return sb.ToString();
        }

        /// <summary>
        /// The overloads differ only in which converter they pass; overload resolution picks one
        /// from the list's static element type.
        /// </summary>
        private static string output_args(List<uint> t)
        {
            return assemble_args(t, uint_cast);
        }

        private static string output_args(List<int> t)
        {
            return assemble_args(t, int_cast);
        }

        private static string output_args(List<ulong> t)
        {
            return assemble_args(t, ulong_cast);
        }

        private static string output_args(List<long> t)
        {
            return assemble_args(t, long_cast);
        }

        private static string output_args(List<double> t)
        {
            return assemble_args(t, double_cast);
        }

        private static string output_args(List<byte[]> t)
        {
            return assemble_args(t, byte_cast);
        }

        public static void dump(string caption, string name, rpc.Rpc r)
        {
            for (int u32_idx = 0; u32_idx < r.uint32.Count; u32_idx++)
            {
                rpc.Rpc.UInt32 u32 = r.uint32[u32_idx];
            }
            for (int s32_idx = 0; s32_idx < r.sint32.Count; s32_idx++)
            {
                rpc.Rpc.SInt32 s32 = r.sint32[s32_idx];
            }
            for (int u64_idx = 0; u64_idx < r.uint64.Count; u64_idx++)
            {
                rpc.Rpc.UInt64 u64 = r.uint64[u64_idx];
            }
            for (int s64_idx = 0; s64_idx < r.sint64.Count; s64_idx++)
            {
                rpc.Rpc.SInt64 s64 = r.sint64[s64_idx];
            }
            for (int d_idx = 0; d_idx < r.@double.Count; d_idx++)
            {
                rpc.Rpc.Double d = r.@double[d_idx];
            }
            for (int str_idx = 0; str_idx < r.@string.Count; str_idx++)
            {
                rpc.Rpc.String str = r.@string[str_idx];
            }
        }
    }

    // RPC 数据收发接口
    public static class RpcUtil
    {
        /// <summary>
        /// This cap applies to each single array entry. Only the *_array push methods enforce it;
        /// the pops never check it.
        /// </summary>
        public readonly static uint RpcArrayElmMax = 32;
        /// <summary>
        /// push_string and pop_string share this ASCII encoding. Characters outside ASCII are
        /// encoded as '?', so such text does not come back unchanged.
        /// </summary>
        private static Encoding BinaryEnc = Encoding.ASCII;

        /// <summary>
        /// Null passes this check because each array push turns null into an empty entry. With the
        /// cap at 32, a list of 32 passes, while a list of 33 is logged as an error and throws
        /// before anything is added to the message.
        /// </summary>
        private static void check_array_elm<T>(List<T> vs)
        {
            if ((vs != null) && (vs.Count > RpcArrayElmMax))
            {
                string err = string.Format("rpc array elm count({0}) limit({1}) exceeded", vs.Count, RpcArrayElmMax);
                Log.Error(err);
                throw new Exception(err);
            }
        }

        /// <summary>
        /// A scalar gets its own one-element entry, so pop_uint32 must be given that entry's
        /// position among all uint32 entries, scalars and arrays counted alike.
        /// </summary>
        public static void push_uint32(rpc.Rpc r, uint v)
        {
            rpc.Rpc.UInt32 a = new rpc.Rpc.UInt32();
            a.args.Add(v);
            r.uint32.Add(a);
        }

        public static void push_uint32_array(rpc.Rpc r, List<uint> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.UInt32 a = new rpc.Rpc.UInt32();
            // A null list still adds an empty entry, so later uint32 entries keep the same
            // positions they would have if a list had been given.
            if (vs != null)
                a.args.AddRange(vs);
            r.uint32.Add(a);
        }

        public static uint pop_uint32(rpc.Rpc r, int idx)
        {
            // Reads the first element of the idx-th uint32 entry. If idx is out of range, or the
            // entry came from an empty or null array, the List indexer throws
            // ArgumentOutOfRangeException.
            return r.uint32[idx].args[0];
        }

        public static List<uint> pop_uint32_array(rpc.Rpc r, int idx)
        {
            // Returns the entry's args list without converting it; a scalar entry comes back as a
            // one-element list.
            return r.uint32[idx].args;
        }

        public static void push_sint32(rpc.Rpc r, int v)
        {
            rpc.Rpc.SInt32 a = new rpc.Rpc.SInt32();
            a.args.Add(v);
            r.sint32.Add(a);
        }

        public static void push_sint32_array(rpc.Rpc r, List<int> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.SInt32 a = new rpc.Rpc.SInt32	();
            if (vs != null)
                a.args.AddRange(vs);
            r.sint32.Add(a);
        }

        public static int pop_sint32(rpc.Rpc r, int idx)
        {
            // Same rule as pop_uint32: idx counts only sint32 entries, and an empty entry throws
            // on args[0].
            return r.sint32[idx].args[0];
        }

        public static List<int> pop_sint32_array(rpc.Rpc r, int idx)
        {
            return r.sint32[idx].args;
        }

        public static void push_uint64(rpc.Rpc r, ulong v)
        {
            rpc.Rpc.UInt64 a = new rpc.Rpc.UInt64();
            a.args.Add(v);
            r.uint64.Add(a);
        }

        public static void push_uint64_array(rpc.Rpc r, List<ulong> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.UInt64 a = new rpc.Rpc.UInt64();
            if (vs != null)
                a.args.AddRange(vs);
            r.uint64.Add(a);
        }

        public static ulong pop_uint64(rpc.Rpc r, int idx)
        {
            return r.uint64[idx].args[0];
        }

        public static List<ulong> pop_uint64_array(rpc.Rpc r, int idx)
        {
            return r.uint64[idx].args;
        }

        public static void push_sint64(rpc.Rpc r, long v)
        {
            rpc.Rpc.SInt64 a = new rpc.Rpc.SInt64();
            a.args.Add(v);
            r.sint64.Add(a);
        }

        public static void push_sint64_array(rpc.Rpc r, List<long> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.SInt64 a = new rpc.Rpc.SInt64();
            if (vs != null)
                a.args.AddRange(vs);
            r.sint64.Add(a);
        }

        public static long pop_sint64(rpc.Rpc r, int idx)
        {
            return r.sint64[idx].args[0];
        }

        public static List<long> pop_sint64_array(rpc.Rpc r, int idx)
        {
            return r.sint64[idx].args;
        }

        public static void push_double(rpc.Rpc r, double v)
        {
            rpc.Rpc.Double a = new rpc.Rpc.Double();
            a.args.Add(v);
            r.@double.Add(a);
        }

        public static void push_double_array(rpc.Rpc r, List<double> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.Double a = new rpc.Rpc.Double();
            if (vs != null)
                a.args.AddRange(vs);
            r.@double.Add(a);
        }

        public static double pop_double(rpc.Rpc r, int idx)
        {
            return r.@double[idx].args[0];
        }

        public static List<double> pop_double_array(rpc.Rpc r, int idx)
        {
            return r.@double[idx].args;
        }

        /// <summary>
        /// Raw bytes go into the same string list as encoded text, so push_bytes and push_string
        /// entries share one sequence of indexes.
        /// </summary>
        public static void push_bytes(rpc.Rpc r, byte[] v)
        {
            rpc.Rpc.String a = new rpc.Rpc.String();
            a.args.Add(v);
            r.@string.Add(a);
        }

        public static void push_bytes_array(rpc.Rpc r, List<byte[]> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.String a = new rpc.Rpc.String();
            if (vs != null)
                a.args.AddRange(vs);
            r.@string.Add(a);
        }

        public static byte[] pop_bytes(rpc.Rpc r, int idx)
        {
            return r.@string[idx].args[0];
        }

        public static List<byte[]> pop_bytes_array(rpc.Rpc r, int idx)
        {
            return r.@string[idx].args;
        }

        public static void push_string(rpc.Rpc r, string v)
        {
            rpc.Rpc.String a = new rpc.Rpc.String();
            // A null v makes Encoding.GetBytes throw ArgumentNullException, before the entry is
            // added.
            a.args.Add(BinaryEnc.GetBytes(v));
            r.@string.Add(a);
        }

        public static void push_string_array(rpc.Rpc r, List<string> vs)
        {
            check_array_elm(vs);
            rpc.Rpc.String a = new rpc.Rpc.String();
            if (vs != null)
            {
                // Each string is encoded on its own. A null element throws here, even though the
                // count check has already passed and the entry is not yet added.
                var strs = vs.ConvertAll<byte[]>(s => BinaryEnc.GetBytes(s));
                a.args.AddRange(strs);
            }
            r.@string.Add(a);
        }

        public static string pop_string(rpc.Rpc r, int idx)
        {
            // Decodes with the same ASCII encoding that push_string uses. Entries written by
            // push_bytes are decoded the same way, so any byte above 127 turns into '?'.
            return BinaryEnc.GetString(r.@string[idx].args[0]);
        }

        public static List<string> pop_string_array(rpc.Rpc r, int idx)
        {
            // ConvertAll builds a new list, so changes to the returned strings never reach the
            // message.
            return r.@string[idx].args.ConvertAll<string>(b => BinaryEnc.GetString(b));
        }
    }
}
