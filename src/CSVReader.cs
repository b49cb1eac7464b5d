using System.Collections;
using System.Text;

/// <summary>
/// Splits CSV text into rows. Every line is a data row (no header is skipped); empty lines, such
/// as the one after a final line break, are dropped. "\r\n", "\n" and "\r" all end a line.
/// Fields may be quoted ("a,b"), with "" for a quote inside; fields are not trimmed.
/// </summary>
public class CSVReader
{
	/// <summary>
	/// Returns an ArrayList of rows, each an ArrayList of string fields. Null text gives an empty
	/// list.
	/// </summary>
	public static ArrayList CsvToArrayList(string text)
	{
		ArrayList rows = new ArrayList();
		if (text == null) return rows;

		// 先頭の BOM を除く
		int i = 0;
		if (text.Length > 0 && text[0] == '\uFEFF') i = 1;

		ArrayList row = new ArrayList();
		StringBuilder field = new StringBuilder();
		bool quoted = false;		// ダブルクォート内
		bool lineHasData = false;	// 空行判定用

		for (; i < text.Length; ++i)
		{
			char c = text[i];

			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						++i;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
				continue;
			}

			switch (c)
			{
			case '"':
				quoted = true;
				lineHasData = true;
				break;
			case ',':
				row.Add(field.ToString());
				field.Length = 0;
				lineHasData = true;
				break;
			case '\r':
			case '\n':
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				if (lineHasData)
				{
					row.Add(field.ToString());
					rows.Add(row);
				}
				row = new ArrayList();
				field.Length = 0;
				lineHasData = false;
				break;
			default:
				field.Append(c);
				lineHasData = true;
				break;
			}
		}

		// 最終行(改行なし)
		if (lineHasData)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}

		return rows;
	}
}
