/*
 * Reads the binary layout that the BinaryWriter extensions produce: dates as ISO strings or as
 * ticks plus a UTC flag, GUIDs as 16 raw bytes, and lists as a count followed by their items.
 * Optional values are preceded by a Boolean that is true when the value is absent, and nothing
 * follows that flag. The stream carries no type markers, so each value must be read with the
 * method that matches its writer and in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class BinaryReaderExtensions
    {
        public static DateTime ReadIsoDateTimeString(this BinaryReader reader)
        {
            string date = reader.ReadString();
            return DateTimeExtensions.ParseIso8601(date);
        }

        public static DateTime ReadDateTimeTicks(this BinaryReader reader)
        {
            long ticks = reader.ReadInt64();
            // Only a UTC flag is stored, so any kind other than Utc comes back as Unspecified.
            var kind = reader.ReadBoolean() ? DateTimeKind.Utc : DateTimeKind.Unspecified;
            return new DateTime(ticks, kind);
        }

        public static DateTime? ReadNullDateTimeTicks(this BinaryReader reader)
        {
            if (reader.ReadBoolean())
            {
                return null;
            }

            return ReadDateTimeTicks(reader);
        }

        public static string ReadSafeString(this BinaryReader reader)
        {
            // WriteSafeString also writes the null flag for empty or whitespace-only text, so
            // those values read back as null here.
            if (reader.ReadBoolean())
            {
                return null;
            }

            return reader.ReadString();
        }

        public static Guid ReadGuid(this BinaryReader reader)
        {
            // The 16 bytes are in the order Guid.ToByteArray produces, which the Guid(byte[])
            // constructor accepts.
            var bytes = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                bytes[i] = reader.ReadByte();
            }

            return new Guid(bytes);
        }

        /// <summary>
        /// Fills the caller's buffer instead of allocating a new one, so one 16-byte buffer can be
        /// reused across many reads. Each call overwrites its contents.
        /// </summary>
        public static Guid ReadGuid(this BinaryReader reader, byte[] buffer)
        {
            Guard.IsNotNull(buffer, nameof(buffer), "Must supply a buffer");
            Guard.AreEqual(
                buffer.Length,
                16,
                nameof(buffer),
                "The supplied buffer was not the correct length, must be EXACTLY 16 bytes. Was actually {0} bytes.",
                buffer.Length
            );

            for (int i = 0; i < 16; i++)
            {
                buffer[i] = reader.ReadByte();
            }

            return new Guid(buffer);
        }

        public static Guid? ReadNullableGuid(this BinaryReader reader)
        {
            if (reader.ReadBoolean())
            {
                return null;
            }

            return ReadGuid(reader);
        }

        public static long? ReadNullableLong(this BinaryReader reader)
        {
            if (reader.ReadBoolean())
            {
                return null;
            }

            return reader.ReadInt64();
        }

        public static List<TItem> ReadItemList<TItem>(
            this BinaryReader reader,
            Func<BinaryReader, TItem> readFunction
        )
        {
            Guard.IsNotNull(readFunction, nameof(readFunction));

            int itemCount = reader.ReadInt32();

            // A count of zero or below yields an empty list, which is also what WriteItemList's 0
            // for a null collection reads back as.
            if (itemCount <= 0)
            {
                return new List<TItem>(0);
            }

            var list = new List<TItem>(itemCount);
            // readFunction must consume exactly one item's bytes per call, or every following item
            // is read from the wrong position.
            while (list.Count < itemCount)
            {
                list.Add(readFunction(reader));
            }

            return list;
        }

        public static long Seek([NotNull] this BinaryReader reader, long offset, SeekOrigin origin)
        {
            Guard.IsNotNull(reader, nameof(reader));

            Stream underlyingStream = reader.BaseStream;

            Guard.IsNotNull(underlyingStream, nameof(underlyingStream));
            // Seeking needs a stream that reports CanSeek, which the guard checks before moving
            // the base stream.
            Guard.IsTrue(underlyingStream.CanSeek, "underlyingStream.CanSeek");

            return underlyingStream.Seek(offset, origin);
        }
    }
}
