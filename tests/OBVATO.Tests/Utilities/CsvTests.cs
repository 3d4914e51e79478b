/*
 * Tests the CSV classes over in-memory streams and temporary files. CsvReader reads a header line
 * and maps fields by column name across quoted delimiters, doubled quotes and line breaks, and
 * CsvWriter's output must parse back through it. CsvUtils.IsValid checks the header line and an
 * optional per-row test. CsvFileCreator.ReplaceDataRows merges sorted new rows into an existing
 * file through a key comparer.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Utilities;
using OBVATO.Utilities.Excel;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class CsvTests
    {
        /// <summary>
        /// The text becomes UTF-8 bytes with no byte order mark, and the first line is read as the
        /// header, which the name lookups below rely on.
        /// </summary>
        private static CsvReader Reader(string text, char delimiter = ';')
        {
            return new CsvReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), true, Encoding.UTF8, delimiter);
        }

        [Fact]
        public void ReadsRowsByHeaderNameWithQuotedDelimitersQuotesAndLineBreaks()
        {
            using (var reader = Reader("Id;Description;Amount\r\n1;\"a;b \"\"x\"\"\";10\r\n2;\"two\r\nlines\";\r\n"))
            {
                CsvRow first = reader.ReadRow();
                CsvRow second = reader.ReadRow();

                Assert.Equal("a;b \"x\"", first["Description"]);
                Assert.Equal("10", first["Amount"]);
                // Number is 1 for the first data row, so the header line is not counted.
                Assert.Equal(1, first.Number);
                // The quoted line break is kept as \r\n and does not end the row. An empty last
                // field reads as an empty string, not null.
                Assert.Equal("two\r\nlines", second["Description"]);
                Assert.Equal("", second["Amount"]);
                // After the last row ReadRow returns null, which is how callers find the end.
                Assert.Null(reader.ReadRow());
            }
        }

        [Fact]
        public void WhatTheWriterWritesTheReaderReadsBack()
        {
            var stream = new MemoryStream();
            var header = new CsvHeader { new CsvFieldDefinition("Name", 0), new CsvFieldDefinition("Note", 1) };
            var row = new CsvRow(header) { "O'Neil; Jr", "say \"hi\"" };
            using (var writer = new CsvWriter(stream, Encoding.UTF8, ';'))
            {
                writer.Write(header);
                writer.Write(row);
                // Flushing puts the buffered text into the stream before it is read back.
                writer.Flush();
                using (var reader = Reader(Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF')))
                {
                    CsvRow read = reader.ReadRow();
                    Assert.Equal("O'Neil; Jr", read["Name"]);
                    Assert.Equal("say \"hi\"", read["Note"]);
                }
            }
        }

        [Fact]
        public void IsValidRejectsAnotherHeaderAndRowsTheValidationRefuses()
        {
            string csv = "Id;Name\r\n1;A\r\n2;\r\n";
            Assert.True(CsvUtils.IsValid(new MemoryStream(Encoding.UTF8.GetBytes(csv)), "Id;Name", ';', Encoding.UTF8));
            Assert.False(CsvUtils.IsValid(new MemoryStream(Encoding.UTF8.GetBytes(csv)), "Id;Label", ';', Encoding.UTF8));
            // The header matches here, but the row test returns false for the second row, whose
            // Name is empty, so the whole file is invalid.
            Assert.False(CsvUtils.IsValid(new MemoryStream(Encoding.UTF8.GetBytes(csv)), "Id;Name", ';', Encoding.UTF8, true, (r, n) => r["Name"] != ""));
        }

        // New rows go into an export sorted by key: one sorts before a row of the file, the next
        // replaces that same row.
        [Fact]
        public void ReplaceDataRowsWritesEachKeyOnceInOrder()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Id;Name\r\n1;a\r\n3;c\r\n");
            var table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Rows.Add("2", "b");
            table.Rows.Add("3", "C");

            // The comparer returns the sign of the new row's key compared with the file row's key.
            // Tracing it: 2 against 1 gives 1, so the file row 1 is kept; 2 against 3 gives -1, so
            // the new row 2 is written first; 3 against 3 gives 0, so C replaces c.
            new CsvFileCreator().ReplaceDataRows(table.Rows.Cast<DataRow>(), table.Columns.Cast<DataColumn>().ToArray(),
                new[] { CellFormatting.Normal, CellFormatting.Normal }, (file, data) => Math.Sign(string.CompareOrdinal(data[0], file[0])), path);

            // Every field is written quoted, header included, even where nothing needs quoting.
            Assert.Equal(new[] { "\"Id\";\"Name\"", "\"1\";\"a\"", "\"2\";\"b\"", "\"3\";\"C\"" }, File.ReadAllLines(path));
            File.Delete(path);
        }
    }
}
