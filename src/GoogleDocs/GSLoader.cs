using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using App.Data;
using HTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Components.Logs;

namespace GoogleDocs
{
    /// <summary>
    /// Loads every sheet of a spreadsheet from the sheets service (Config.SheetsServiceUrl) and builds the
    /// static data json from them. The service lists the sheet names at "&lt;url&gt;&lt;sheetId&gt;/", one a line,
    /// and gives each sheet as CSV at "&lt;url&gt;&lt;sheetId&gt;/&lt;name&gt;".
    /// </summary>
    /// <remarks>
    /// A sheet is named after a StaticData field. Its first row names the fields of the rows, and every
    /// other row becomes one object of that field's array; a field that is not a list (Settings) takes
    /// the first row. Cells are kept as strings, which the serializer converts (bools as 1/0); an empty
    /// cell is left out so the field keeps its default, except in a text field, which gets "". A cell of
    /// a list or array field is a comma list, and a cell of a class field holds that object as json.
    /// </remarks>
    public class GSLoader
    {
        private readonly HTTPLoader _loader;

        public GSLoader(HTTPLoader loader)
        {
            _loader = loader;
        }

        /// <summary>
        /// Calls done(json, true) once every sheet is loaded, or done(null, false) on the first failure.
        /// </summary>
        public void LoadAllSheets(string sheetId, Action<string, bool> done)
        {
            Config cfg;
            Program.LoadConfig(out cfg);

            var url = cfg.SheetsServiceUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(sheetId) + "/";
            Log.Debug("gsloader: loading sheets of '{0}' from {1}...", sheetId, url);

            _loader.Get(url, (list, error) =>
            {
                if (error != null)
                {
                    Log.Error("gsloader: cannot list the sheets of '{0}' at {1}: {2}", sheetId, url, error);
                    done(null, false);
                    return;
                }

                var names = new List<string>();
                foreach (var line in list.Split('\n'))
                {
                    if (line.Trim().Length > 0)
                        names.Add(line.Trim());
                }

                Log.Debug("gsloader: {0} sheets: {1}", names.Count, string.Join(", ", names));

                var sheets = new Dictionary<string, string>();
                var failed = false;
                if (names.Count == 0)
                {
                    done(BuildJson(names, sheets), true);
                    return;
                }

                foreach (var name in names)
                {
                    var sheetName = name;
                    _loader.Get(url + Uri.EscapeDataString(sheetName), (csv, sheetError) =>
                    {
                        if (failed)
                            return;

                        if (sheetError != null)
                        {
                            failed = true;
                            Log.Error("gsloader: cannot load sheet '{0}' of '{1}': {2}", sheetName, sheetId, sheetError);
                            done(null, false);
                            return;
                        }

                        sheets[sheetName] = csv;
                        if (sheets.Count == names.Count)
                        {
                            Log.Debug("gsloader: loading sheets of '{0}'...ok", sheetId);
                            done(BuildJson(names, sheets), true);
                        }
                    });
                }
            });
        }

        private static string BuildJson(List<string> names, Dictionary<string, string> sheets)
        {
            var root = new JObject();
            foreach (var name in names)
            {
                var field = typeof(StaticData).GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (field == null)
                    Log.Debug("gsloader: sheet '{0}' is no StaticData field", name);

                var isList = field == null || IsList(field.FieldType);
                var rowType = field == null ? null : isList ? ElementType(field.FieldType) : field.FieldType;
                var rows = ReadRows(ParseCsv(sheets[name]), rowType);

                if (isList)
                    root[name] = new JArray(rows);
                else
                    root[name] = rows.Count > 0 ? rows[0] : new JObject();
            }

            return root.ToString(Formatting.Indented);
        }

        /// <summary>
        /// One object per row after the header; blank rows and columns with an empty header are skipped.
        /// </summary>
        private static List<JObject> ReadRows(List<List<string>> table, Type rowType)
        {
            var rows = new List<JObject>();
            if (table.Count == 0)
                return rows;

            var header = table[0];
            for (var r = 1; r < table.Count; r++)
            {
                if (table[r].TrueForAll(cell => cell.Length == 0))
                    continue;

                var row = new JObject();
                for (var c = 0; c < header.Count && c < table[r].Count; c++)
                {
                    var key = header[c].Trim();
                    var cell = table[r][c];
                    if (key.Length == 0)
                        continue;

                    var member = rowType == null ? null : rowType.GetField(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    var type = member == null ? null : member.FieldType;
                    // An empty cell of a text field is an empty text (StaticData splits ItemTypes unchecked).
                    if (cell.Length == 0 && type != typeof(string))
                        continue;

                    row[key] = CellValue(cell, type);
                }

                rows.Add(row);
            }

            return rows;
        }

        private static JToken CellValue(string cell, Type type)
        {
            if (type == null || type == typeof(string) || !type.IsClass)
                return new JValue(cell);

            if (IsList(type))
            {
                var items = new JArray();
                foreach (var part in cell.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (part.Trim().Length > 0)
                        items.Add(new JValue(part.Trim()));
                }
                return items;
            }

            return JToken.Parse(cell);
        }

        private static bool IsList(Type type)
        {
            return type != typeof(string) && typeof(IList).IsAssignableFrom(type);
        }

        private static Type ElementType(Type listType)
        {
            if (listType.IsArray)
                return listType.GetElementType();
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : null;
        }

        /// <summary>
        /// Splits CSV text into rows of cells: quoted cells may hold commas, line breaks and doubled quotes.
        /// </summary>
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;

            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        cell.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        cell.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }

            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }

            return rows;
        }
    }
}
