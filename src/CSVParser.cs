using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads a comma separated table, as a spreadsheet exports it, from a text asset in Resources. A
/// field may be quoted; inside quotes, commas and line breaks are kept and a doubled quote stands
/// for one quote. Line ends may be "\n" or "\r\n".
/// </summary>
public class CSVParser {
	
	/// <summary>
	/// The file is looked up by its Resources path without extension, e.g. "tiles - 1". The first
	/// row names the columns and the first column holds each row's ID. A missing file throws.
	/// </summary>
	public static CSVDict parseCSVFile(string resourceName) {
		TextAsset file = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
		return new CSVDict(parseRows(file.text));
	}
	
	/// <summary>
	/// Splits the text into rows of fields. Empty lines are skipped, so a final line break adds no
	/// row.
	/// </summary>
	protected static List<string[]> parseRows(string text) {
		List<string[]> rows = new List<string[]>();
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool inQuotes = false;
		// Tells an empty line apart from a line holding one empty field ("" or a lone comma).
		bool rowHasContent = false;
		
		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			if (inQuotes) {
				if (c == '"') {
					if (i + 1 < text.Length && text[i + 1] == '"') {
						field.Append('"');
						i++;
					} else {
						inQuotes = false;
					}
				} else {
					field.Append(c);
				}
			} else if (c == '"') {
				inQuotes = true;
				rowHasContent = true;
			} else if (c == ',') {
				fields.Add(field.ToString());
				field.Length = 0;
				rowHasContent = true;
			} else if (c == '\r' || c == '\n') {
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') {
					i++;
				}
				if (rowHasContent || field.Length > 0) {
					fields.Add(field.ToString());
					rows.Add(fields.ToArray());
				}
				fields.Clear();
				field.Length = 0;
				rowHasContent = false;
			} else {
				field.Append(c);
			}
		}
		if (rowHasContent || field.Length > 0) {
			fields.Add(field.ToString());
			rows.Add(fields.ToArray());
		}
		return rows;
	}
}
