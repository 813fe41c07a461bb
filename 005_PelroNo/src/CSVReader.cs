using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PelroNo
{
    /// <summary>
    /// Reads a comma-separated file one record a line, as CreateCSVFile writes the index: every
    /// field in double quotes ("" inside a field is one quote) and followed by a comma, so the
    /// comma at the end of a line closes the last field. Blank lines are skipped.
    /// </summary>
    public class CSVReader : IDisposable
    {
        private readonly StreamReader _reader;
        private readonly List<string> _columnNames;
        private List<string> _fields;
        private List<string> _firstRecord;

        public CSVReader(string path, bool hasHeaders)
        {
            _reader = new StreamReader(path);
            var first = ReadFields() ?? new List<string>();
            if (hasHeaders)
            {
                _columnNames = first;
            }
            else
            {
                _columnNames = first.Select((field, i) => "Column" + (i + 1)).ToList();
                _firstRecord = first;
            }
        }

        public IEnumerable<string> ColumnNames
        {
            get { return _columnNames; }
        }

        public int FieldCount
        {
            get { return _columnNames.Count; }
        }

        /// <summary>
        /// Moves to the next record; false at the end of the file. A record with another number
        /// of fields than the header throws CSVReadException("Column count mismatch").
        /// </summary>
        public bool Read()
        {
            _fields = _firstRecord ?? ReadFields();
            _firstRecord = null;
            if (_fields == null)
            {
                return false;
            }
            if (_fields.Count != _columnNames.Count)
            {
                throw new CSVReadException("Column count mismatch");
            }
            return true;
        }

        public object GetValue(int i)
        {
            return _fields[i];
        }

        public void Dispose()
        {
            _reader.Dispose();
        }

        private List<string> ReadFields()
        {
            string line;
            do
            {
                line = _reader.ReadLine();
            } while (line != null && line.Trim().Length == 0);
            if (line == null)
            {
                return null;
            }

            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || !line.EndsWith(","))
            {
                fields.Add(field.ToString());
            }
            return fields;
        }
    }
}
