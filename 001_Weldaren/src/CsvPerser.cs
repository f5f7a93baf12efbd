using System.Collections.Generic;

/// <summary>CSV の1行を項目に分けます。</summary>
public static class CsvPerser
{
	/// <summary>
	/// Splits one CSV line at its commas. A comma between double quotes does not split: the pieces are
	/// joined again while the field holds an odd number of quotes. A field that starts and ends with a quote
	/// loses those two, and a doubled quote inside it becomes one; any other field is kept as written.
	/// </summary>
	public static string[] decodeLine(string line)
	{
		List<string> fields = new List<string>();
		string field = null;
		string[] pieces = line.Split(',');
		for (int i = 0; i < pieces.Length; i++) {
			field = (field == null) ? pieces[i] : field + "," + pieces[i];

			// クォートが閉じていなければ次の項目とつなげる
			int quotes = 0;
			foreach (char c in field) {
				if (c == '"') quotes++;
			}
			if (quotes % 2 != 0 && i < pieces.Length - 1) continue;

			if (field.Length >= 2 && field[0] == '"' && field[field.Length - 1] == '"') {
				field = field.Substring(1, field.Length - 2).Replace("\"\"", "\"");
			}
			fields.Add(field);
			field = null;
		}
		return fields.ToArray();
	}
}
