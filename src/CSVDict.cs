using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A table read by CSVParser, looked up by row ID and column name.
/// </summary>
public class CSVDict {
	
	// row ID -> (column name -> value)
	protected Dictionary<string, Dictionary<string, string>> _rows = new Dictionary<string, Dictionary<string, string>>();
	
	/// <summary>
	/// The first row names the columns; in every later row the first field is the row's ID and
	/// each field is stored under its column's name. A later row with the same ID replaces an
	/// earlier one.
	/// </summary>
	public CSVDict(List<string[]> rows) {
		if (rows.Count == 0) {
			return;
		}
		string[] columnNames = rows[0];
		for (int r = 1; r < rows.Count; r++) {
			string[] row = rows[r];
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			for (int c = 0; c < row.Length && c < columnNames.Length; c++) {
				attributes[columnNames[c]] = row[c];
			}
			_rows[row[0]] = attributes;
		}
	}
	
	/// <summary>
	/// Returns null for an unknown row ID, or a column the row has no field for.
	/// </summary>
	public string getAttribute(string rowID, string attributeName) {
		Dictionary<string, string> attributes;
		if (!_rows.TryGetValue(rowID, out attributes)) {
			return null;
		}
		string value;
		if (!attributes.TryGetValue(attributeName, out value)) {
			return null;
		}
		return value;
	}
}
