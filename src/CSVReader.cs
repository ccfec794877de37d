using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class CSVReader
{
	#region Public functions
	public static string[] SplitCsvGridByRows(string csvText)
	{
		return csvText.Split('\n').Select(line => line.TrimEnd('\r')).Where(line => line.Trim().Length > 0).ToArray();
	}

	public static string[] SplitCsvLine(string line)
	{
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c == '"')
			{
				if (quoted && i + 1 < line.Length && line[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else
				{
					quoted = !quoted;
				}
			}
			else if (c == ',' && !quoted)
			{
				cells.Add(cell.ToString());
				cell.Length = 0;
			}
			else
			{
				cell.Append(c);
			}
		}
		cells.Add(cell.ToString());
		return cells.ToArray();
	}

	// Grid[column, row], one spare column and row beyond the data.
	public static string[,] SplitCsvGrid(string csvText)
	{
		string[][] rows = SplitCsvGridByRows(csvText).Select(SplitCsvLine).ToArray();
		int width = rows.Length == 0 ? 0 : rows.Max(row => row.Length);
		string[,] grid = new string[width + 1, rows.Length + 1];
		for (int y = 0; y < rows.Length; y++)
		{
			for (int x = 0; x < rows[y].Length; x++)
			{
				grid[x, y] = rows[y][x];
			}
		}
		return grid;
	}
	#endregion
}
