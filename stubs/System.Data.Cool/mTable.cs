// Stand-in for the maker's library System.Data.Cool.Coding (mTable/mRow/mCell, WebClientEx, winInvoker), written from the program's callers.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace System.Data.Cool.Coding
{
    /// <summary> A table read from a JSON array of objects: the columns are the objects' keys in order. </summary>
    public class mTable
    {
        public List<string> Columns = new List<string>();
        public List<mRow> Rows = new List<mRow>();

        public int Depth { get { return Rows.Count; } }

        public static mTable LoadFromJson(string json)
        {
            mTable t = new mTable();
            foreach (Dictionary<string, object> o in ((List<object>)fastJSON.JSON.Instance.Parse(json)).OfType<Dictionary<string, object>>())
            {
                mRow r = new mRow(t);
                foreach (KeyValuePair<string, object> p in o)
                {
                    if (!t.Columns.Contains(p.Key)) t.Columns.Add(p.Key);
                    r.Cells.Add(new mCell(p.Key, p.Value));
                }
                t.Rows.Add(r);
            }
            return t;
        }

        public void Close()
        {
            Rows.Clear();
            Columns.Clear();
        }
    }

    public class mRow
    {
        readonly mTable table;
        internal readonly List<mCell> Cells = new List<mCell>();

        internal mRow(mTable table) { this.table = table; }

        /// <summary> The value of the n-th column (null when out of range or missing in this row). </summary>
        public object this[int column] { get { return column >= 0 && column < table.Columns.Count ? this[table.Columns[column]] : null; } }

        /// <summary> The value of the column named like the enum value. </summary>
        public object this[Enum column] { get { return this[column.ToString()]; } }

        object this[string column]
        {
            get { mCell c = Cells.FirstOrDefault(x => x.ColumnName == column) ?? Cells.FirstOrDefault(x => string.Equals(x.ColumnName, column, StringComparison.OrdinalIgnoreCase)); return c == null ? null : c.Value; }
        }

        public T Get<T>(Enum column, T defaultValue) { return cStatic.Parse(this[column], defaultValue); }

        public static explicit operator List<mCell>(mRow r) { return new List<mCell>(r.Cells); }
    }

    public class mCell
    {
        public string ColumnName { get; private set; }
        public object Value { get; private set; }

        public mCell(string columnName, object value) { ColumnName = columnName; Value = value; }

        public override string ToString() { return ColumnName + "=" + Value; }
    }

    /// <summary> A WebClient with UTF-8 text. </summary>
    public class WebClientEx : WebClient
    {
        public WebClientEx()
        {
            Encoding = Encoding.UTF8;
        }
    }

    /// <summary> Runs code on a control's UI thread. </summary>
    public static class winInvoker
    {
        /// <summary> Runs a on c's UI thread (directly when already there), after delayMs milliseconds. </summary>
        public static void Invoke(Control c, Action a, double delayMs)
        {
            bool other = c != null && c.InvokeRequired;
            if (delayMs > 0 && !other && c != null && c.IsHandleCreated)
            {
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = (int)Math.Max(1, delayMs) };
                t.Tick += (s, e) => { t.Dispose(); a(); };
                t.Start();
                return;
            }
            if (delayMs > 0) Thread.Sleep(TimeSpan.FromMilliseconds(delayMs));
            if (other) { if (!c.IsDisposed) c.Invoke(a); }
            else a();
        }

        public static void Invoke<T1, T2>(Control c, Action<T1, T2> a, T1 arg1, T2 arg2, double delayMs)
        {
            Invoke(c, () => a(arg1, arg2), delayMs);
        }

        /// <summary> Sets property prop of target (c itself when null) to value on c's UI thread. </summary>
        public static void Set(enumProp prop, object value, Control c, object target)
        {
            object o = target ?? c;
            Reflection.PropertyInfo pi = o.GetType().GetProperty(prop.ToString());
            Invoke(c, () => pi.SetValue(o, value is IConvertible && pi.PropertyType != value.GetType() ? Convert.ChangeType(value, pi.PropertyType) : value, null), 0);
        }
    }
}
