/*
 * Reads entries like "L2": the first character picks level, color, direction or distance and only
 * the second character's digit value is stored, so "L12" gives 1. Fields without an entry stay -1
 * so property defaults apply.
 */
using System.Collections.Generic;

public class GameBoardObjectParameter
{
	public int		L	= -1;
	public int		C	= -1;
	public int		D	= -1;
	public int		S   = -1;

	public GameBoardObjectParameter(List<string> data_ = null)
	{
		ParseData(data_);
	}

	private void ParseData(List<string> data_)
	{
		if (data_ == null || data_.Count == 0)
			return;

		foreach (string rawdata in data_)
		{
			switch (rawdata[0])
			{
			case 'L':
				L = (int)char.GetNumericValue(rawdata[1]);
				break;

			case 'C':
				C = (int)char.GetNumericValue(rawdata[1]);
				break;

			case 'D':
				D = (int)char.GetNumericValue(rawdata[1]);
				break;

			case 'S':
				S = (int)char.GetNumericValue(rawdata[1]);
				break;
			}
		}
	}
}
