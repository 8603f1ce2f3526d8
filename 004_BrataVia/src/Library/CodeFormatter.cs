/*
 * Normalizes an entered code by dropping whitespace and dashes, keeping every other character, and
 * regrouping the rest into blocks of five joined by dashes.
 */
using System.Text;

namespace BrataVia.Library
{
	internal static class CodeFormatter
	{
		public static string Format(string code)
		{
			StringBuilder builder = new StringBuilder();

			int length = 0;
			for (int i = 0; i < code.Length; i++)
			{
				char ch = code[i];
				if (!char.IsWhiteSpace(ch) && ch != '-')
				{
					builder.Append(ch);
					length++;

					if (length % 5 == 0)
					{
						builder.Append('-');
					}
				}
			}

			// A length that is a multiple of five leaves a trailing dash, which is cut: "abcde"
			// gives "abcde", not "abcde-".
			if (builder.Length > 0 && builder[builder.Length - 1] == '-')
			{
				builder.Length--;
			}

			return builder.ToString();
		}
	}
}
