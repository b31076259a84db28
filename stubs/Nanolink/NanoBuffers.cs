// Stand-in for the Nanolink SDK's buffers: a byte is one byte, an int four bytes little-endian and
// a string its UTF-8 length as an int, then its bytes. What NanoWriter writes, NanoReader reads back.
using System.IO;
using System.Text;

namespace NanoBuffers {
    public class NanoWriter {
        MemoryStream stream;
        BinaryWriter writer;

        public NanoWriter(int capacity) {
            stream = new MemoryStream(capacity);
            writer = new BinaryWriter(stream);
        }

        public NanoWriter putInt(byte value) {
            writer.Write(value);
            return this;
        }

        public NanoWriter putInt(int value) {
            writer.Write(value);
            return this;
        }

        public NanoWriter putString(string value) {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            writer.Write(bytes.Length);
            writer.Write(bytes);
            return this;
        }

        public byte[] getBytes() {
            return stream.ToArray();
        }
    }

    public class NanoReader {
        BinaryReader reader;

        public NanoReader(byte[] buffer) {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public void getInt(out byte value) {
            value = reader.ReadByte();
        }

        public void getInt(out int value) {
            value = reader.ReadInt32();
        }

        public void getString(out string value) {
            value = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
        }
    }
}
