// Stand-in for Android.Database.ICursor (Mono.Android, not served here), with the phone's table cursor.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        bool MoveToNext();
        string GetString(int columnIndex);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        void Close();
    }

    class TableCursor : ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;

        public TableCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }

        public bool MoveToFirst() { position = 0; return rows.Count > 0; }
        public bool MoveToNext() { if (position < rows.Count) position++; return position < rows.Count; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        /// <summary>
        /// Close does nothing in this stub and reads still work after it, but Android's cursors
        /// cannot be read once closed.
        /// </summary>
        public void Close() { }

        public int GetColumnIndexOrThrow(string columnName) => GetColumnIndex(columnName) is int i && i >= 0
            ? i : throw new ArgumentException($"column '{columnName}' does not exist");

        public string GetString(int columnIndex) => position >= 0 && position < rows.Count
            ? rows[position][columnIndex]
            : throw new IndexOutOfRangeException($"Index {position} requested, with a size of {rows.Count}");
    }
}
