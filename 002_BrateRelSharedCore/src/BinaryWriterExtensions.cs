/*
 * Writes values to a BinaryWriter in the layout the BinaryReader extensions read back. Each
 * optional value gets a leading Boolean, true for null, and false when the value follows. Lists
 * get an Int32 count before their items, and GUIDs go out as 16 single bytes. Writers and readers
 * must be paired call for call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class BinaryWriterExtensions
    {
        public static void Write(this BinaryWriter writer, DateTime date)
        {
            // Stored as a length-prefixed string from ToIso8601, so it is read back with
            // ReadIsoDateTimeString, not ReadDateTimeTicks.
            writer.Write(date.ToIso8601());
        }

        public static void WriteTicks(this BinaryWriter writer, DateTime date)
        {
            writer.Write(date.Ticks);
            // Only whether the kind is Utc is kept, so Local and Unspecified values both read back
            // as Unspecified.
            writer.Write(date.Kind == DateTimeKind.Utc);
        }

        public static void WriteNullableTicks(this BinaryWriter writer, DateTime? date)
        {
            if (date.HasValue)
            {
                writer.Write(false);
                WriteTicks(writer, date.Value);
            }
            else
            {
                writer.Write(true);
            }
        }

        public static void WriteSafeString(this BinaryWriter writer, [CanBeNull] string value)
        {
            // Empty and whitespace-only strings are written as absent. For example, "  " produces
            // only the true flag and reads back as null.
            if (string.IsNullOrWhiteSpace(value))
            {
                writer.Write(true);
            }
            else
            {
                writer.Write(false);
                writer.Write(value);
            }
        }

        public static void WriteGuid(this BinaryWriter writer, Guid value)
        {
            // ToByteArray's layout is what the reader's Guid(byte[]) call expects, so the bytes
            // are written one by one in that order.
            byte[] bytes = value.ToByteArray();

            Guard.AreEqual(bytes.Length, 16, "bytes.Length", "Guid.ToByteArray() did something weird.");

            for (int i = 0; i < 16; i++)
            {
                writer.Write(bytes[i]);
            }
        }

        public static void WriteNullableGuid(this BinaryWriter writer, Guid? value)
        {
            if (value.HasValue)
            {
                writer.Write(false);
                WriteGuid(writer, value.Value);
            }
            else
            {
                writer.Write(true);
            }
        }

        public static void WriteNullableLong(this BinaryWriter writer, long? value)
        {
            if (value.HasValue)
            {
                writer.Write(false);
                writer.Write(value.Value);
            }
            else
            {
                writer.Write(true);
            }
        }

        public static void WriteItemList<TItem>(
            this BinaryWriter writer,
            ICollection<TItem> items,
            Action<BinaryWriter, TItem> writeAction
        )
        {
            // A null or empty collection writes a count of 0 and returns before writeAction is
            // checked, so a null action is accepted in that case.
            if (items.IsNullOrEmpty())
            {
                writer.Write(0);
                return;
            }

            Guard.IsNotNull(writeAction, nameof(writeAction));

            // The count goes first because ReadItemList uses it to decide how many times to call
            // its read function.
            writer.Write(items.Count);
            foreach (var item in items)
            {
                writeAction(writer, item);
            }
        }

        public static long Seek([NotNull] this BinaryWriter writer, long offset, SeekOrigin origin)
        {
            Guard.IsNotNull(writer, nameof(writer));

            Stream underlyingStream = writer.BaseStream;

            Guard.IsNotNull(underlyingStream, nameof(underlyingStream));
            // Moves the base stream directly and requires a stream that reports CanSeek.
            Guard.IsTrue(underlyingStream.CanSeek, "underlyingStream.CanSeek");

            return underlyingStream.Seek(offset, origin);
        }
    }
}
