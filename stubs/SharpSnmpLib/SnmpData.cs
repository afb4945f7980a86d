// Stand-in for the #SNMP library (namespace Lextm.SharpSnmpLib), which no registry here serves:
// the SNMP data types that part 003 uses, with their BER encoding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>SNMP protocol versions; the value is the version number a message carries.</summary>
    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V3 = 3
    }

    /// <summary>A value that can travel in an SNMP message.</summary>
    public interface ISnmpData
    {
        /// <summary>The BER encoding of the value, tag and length included.</summary>
        byte[] ToBytes();
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>
    {
        private readonly uint[] ids;

        public ObjectIdentifier(string dotted)
        {
            this.ids = dotted.Split('.').Select(uint.Parse).ToArray();
        }

        public byte[] ToBytes()
        {
            var content = new List<byte> { (byte)(40 * this.ids[0] + this.ids[1]) };
            foreach (var id in this.ids.Skip(2))
            {
                var chunk = new List<byte> { (byte)(id & 0x7f) };
                for (var rest = id >> 7; rest > 0; rest >>= 7)
                {
                    chunk.Insert(0, (byte)(0x80 | (rest & 0x7f)));
                }
                content.AddRange(chunk);
            }
            return Ber.Encode(0x06, content.ToArray());
        }

        public bool Equals(ObjectIdentifier other)
        {
            return null != other && this.ids.SequenceEqual(other.ids);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObjectIdentifier);
        }

        public override int GetHashCode()
        {
            return this.ids.Aggregate(17, (hash, id) => hash * 31 + (int)id);
        }

        public override string ToString()
        {
            return string.Join(".", this.ids);
        }
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] raw;

        public OctetString(string text)
        {
            this.raw = Encoding.UTF8.GetBytes(text);
        }

        public byte[] ToBytes()
        {
            return Ber.Encode(0x04, this.raw);
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(this.raw);
        }
    }

    public sealed class Integer32 : ISnmpData
    {
        private readonly int value;

        public Integer32(int value)
        {
            this.value = value;
        }

        public int ToInt32()
        {
            return this.value;
        }

        public byte[] ToBytes()
        {
            return Ber.EncodeInteger(0x02, this.value);
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    /// <summary>An unsigned 32 bit value (application tag 2).</summary>
    public sealed class Gauge32 : ISnmpData
    {
        private readonly uint value;

        public Gauge32(uint value)
        {
            this.value = value;
        }

        public byte[] ToBytes()
        {
            return Ber.EncodeInteger(0x42, this.value);
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    /// <summary>A variable binding: an object id and its value.</summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            this.Id = id;
            this.Data = data;
        }

        public ObjectIdentifier Id { get; private set; }

        public ISnmpData Data { get; private set; }

        internal byte[] ToBytes()
        {
            return Ber.Encode(0x30, this.Id.ToBytes().Concat(this.Data.ToBytes()).ToArray());
        }
    }

    /// <summary>BER (X.690) tag-length-value encoding and decoding.</summary>
    internal static class Ber
    {
        internal static byte[] Encode(byte tag, byte[] content)
        {
            var result = new List<byte> { tag };
            if (content.Length < 0x80)
            {
                result.Add((byte)content.Length);
            }
            else
            {
                var length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                result.Add((byte)(0x80 | length.Length));
                result.AddRange(length);
            }
            result.AddRange(content);
            return result.ToArray();
        }

        /// <summary>Two's complement in the fewest bytes.</summary>
        internal static byte[] EncodeInteger(byte tag, long value)
        {
            var content = new List<byte>();
            do
            {
                content.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && content[0] < 0x80) || (value == -1 && content[0] >= 0x80)));
            return Encode(tag, content.ToArray());
        }

        internal static byte[] Read(byte[] data, ref int position, out byte tag)
        {
            tag = data[position++];
            int length = data[position++];
            if (length >= 0x80)
            {
                var count = length & 0x7f;
                length = 0;
                for (var i = 0; i < count; i++)
                {
                    length = (length << 8) | data[position++];
                }
            }
            var content = new byte[length];
            Array.Copy(data, position, content, 0, length);
            position += length;
            return content;
        }

        internal static int DecodeInteger(byte[] content)
        {
            long value = (sbyte)content[0];
            for (var i = 1; i < content.Length; i++)
            {
                value = (value << 8) | content[i];
            }
            return (int)value;
        }
    }
}
