/*
 * Converts objects to bytes and back with BinaryFormatter, and gzip- or deflate-compresses and
 * decompresses byte arrays, as used by MSMQClient to pack and unpack queue messages.
 * Compress(object) serializes first and then compresses, and reading goes the other way:
 * Decompress, then BytesToObject. Both directions treat an empty encoding, or one they do not
 * recognise, as "no compression" and return the input array unchanged. Deserialization goes
 * through QueueBinder, so only MessageData, string and byte[] can be read back.
 */
using System;
using System.IO.Compression;

namespace IxbeNo.DE.MSMQAdapter
{
    public class CompressHelper
    {
        /// <summary>
        /// 数据压缩
        /// </summary>
        /// 
        /// <param name="data">字节数组</param>
        /// 
        /// <returns>t压缩后字节数组</returns>
        public static byte[] Compress(object data, string encoding)
        {
            // Serializes with ObjectToBytes before compressing, so the result is compressed
            // serializer output even when data is already a byte array.
            return Compress(ObjectToBytes(data), encoding);
        }

        /// <summary>
        /// 数据压缩
        /// </summary>
        /// 
        /// <param name="data">字节数组</param>
        /// 
        /// <returns>t压缩后字节数组</returns>
        public static byte[] Compress(byte[] data, string encoding)
        {
            // A null or empty encoding returns the very same array, not a copy.
            if (string.IsNullOrEmpty(encoding))
            {
                return data;
            }
            // Matching ignores case but is otherwise exact: "GZip" compresses, while "x-gzip" or
            // "br" fall through and return data uncompressed.
            encoding = encoding.ToLower();
            if (encoding != "gzip" && encoding != "deflate")
            {
                return data;
            }
            byte[] compressedData = null;
            using (System.IO.Stream originalData = new System.IO.MemoryStream(data))
            {
                using (System.IO.MemoryStream outputStream = new System.IO.MemoryStream())
                {
                    System.IO.Stream compressionStream = null;
                    try
                    {
                        if (encoding == "gzip")
                        {
                            // leaveOpen is true so outputStream stays readable after the
                            // compression stream is disposed in the finally block.
                            compressionStream = new GZipStream(outputStream, System.IO.Compression.CompressionMode.Compress, true);
                        }
                        else
                        {
                            compressionStream = new DeflateStream(outputStream, System.IO.Compression.CompressionMode.Compress, true);
                        }
                        // A new MemoryStream already starts at 0; the reset keeps the copy loop
                        // correct regardless.
                        originalData.Position = 0;
                        int bufferSize = 1024;
                        byte[] buffer = new byte[bufferSize];
                        int readLen = 0;
                        // Copies in 1024-byte chunks; a 2500-byte input is written as 1024, 1024
                        // and 452 bytes.
                        while ((readLen = originalData.Read(buffer, 0, bufferSize)) > 0)
                        {
                            compressionStream.Write(buffer, 0, readLen);
                        }
                    }
                    finally
                    {
                        if (compressionStream != null)
                        {
                            // Disposing flushes the last compressed block and, for gzip, the
                            // trailer; ToArray must come after this or the output is cut short.
                            compressionStream.Dispose();
                        }
                    }
                    compressedData = outputStream.ToArray();
                }
            }
            return compressedData;
        }


        /// <summary>
        /// 数据解压
        /// </summary>
        /// <param name="data">压缩的字节数组</param>
        /// <returns>解压后字节数组</returns>
        public static byte[] Decompress(byte[] data, string encod)
        {
            // Unlike Compress, the encoding is matched by substring, so "x-gzip" or "GZIP" select
            // gzip, and gzip is tested first when a value contains both words.
            if (string.IsNullOrEmpty(encod))
            {
                return data;
            }
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
            {
                System.IO.Stream decompressionStream = null;
                try
                {
                    if (encod.ToLower().Contains("gzip"))
                    {
                        decompressionStream = new GZipStream(stream, CompressionMode.Decompress);
                    }
                    else if (encod.ToLower().Contains("deflate"))
                    {
                        decompressionStream = new DeflateStream(stream, CompressionMode.Decompress);
                    }
                    else
                    {
                        // Returning here still runs the finally block, which then has no stream to
                        // close.
                        return data;
                    }
                    using (System.IO.MemoryStream rstream = new System.IO.MemoryStream())
                    {
                        byte[] bytes = new byte[512];
                        int readRset;
                        while ((readRset = decompressionStream.Read(bytes, 0, bytes.Length)) > 0)
                        {
                            rstream.Write(bytes, 0, readRset);
                        }
                        // The array is taken before the finally block closes the decompression
                        // stream.
                        return rstream.ToArray();
                    }
                }
                finally
                {
                    if (decompressionStream != null)
                    {
                        // Closing the decompression stream also closes the input MemoryStream; the
                        // enclosing using then disposes it a second time, which MemoryStream
                        // allows.
                        decompressionStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Serializes obj with BinaryFormatter into a memory stream; obj must be a [Serializable]
        /// type or Serialize throws.
        /// </summary>
        public static byte[] ObjectToBytes(object obj)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(ms, obj);
                return ms.GetBuffer();
            }
        }


        /// <summary>
        /// Reverse of ObjectToBytes, restricted by QueueBinder, so any type other than MessageData,
        /// string or byte[] in the stream raises SerializationException.
        /// </summary>
        public static object BytesToObject(byte[] Bytes)
        {

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Bytes))
            {
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Binder = new QueueBinder();
                return formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Reads only the types MSMQClient.Send puts on the queue: a MessageData holding a string
        /// or the compressed bytes of one.
        /// </summary>
        public sealed class QueueBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Compares only the full type name and ignores assemblyName, so a type is matched by
            /// namespace and name alone, with the nested MessageData appearing as its "+" form.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in new[] { typeof(MSMQClient.MessageData), typeof(string), typeof(byte[]) })
                {
                    if (type.FullName == typeName) return type;
                }
                throw new System.Runtime.Serialization.SerializationException("Type not allowed on the queue: " + typeName);
            }
        }
    }
}
