/*
 * A text box that keeps its contents as letters and digits in dash-separated groups of five. Typed
 * edits arrive in OnTextChanged, which reformats the whole text and restores the selection. Pastes
 * are caught once the control has loaded, spliced into the text and formatted in one assignment.
 * Both paths share _isModifyingText so that their own Text assignments do not start a second
 * formatting pass. Both rely on TryFormatText returning null when the text is already formatted.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BrataVia.Controls
{
	class CodeTextBox : TextBox
	{
		/// <summary>
		/// True while this control assigns Text itself, so OnTextChanged skips the change it
		/// caused.
		/// </summary>
		private bool _isModifyingText = false;
		public CodeTextBox()
		{
			Loaded += CodeTextBox_Loaded;
		}

		private void CodeTextBox_Loaded(object sender, RoutedEventArgs e)
		{
		 	DataObject.AddPastingHandler(this, OnPaste);
		}

		private void OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			if (e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
			{
				e.CancelCommand();
				var text = ((string) e.SourceDataObject.GetData(DataFormats.UnicodeText)).Trim();
				var newIndex = CaretIndex;
				if (SelectionLength != 0)
				{
					// some text is selected remove it.
					text = Text.Substring(0, SelectionStart) + text +
					       Text.Substring(SelectionStart + SelectionLength);
				}
				else
				{
					// text is simply inserted.
					newIndex += text.Length;
					// Example: with Text "abc", caret 3 and clipboard "de", the text becomes
					// "abcde" and the caret goes to 5, both measured before formatting.
					text = Text.Substring(0, CaretIndex) + text + Text.Substring(CaretIndex);
				}

				_isModifyingText = true;
				this.Text = TryFormatText(text) ?? text;
				_isModifyingText = false;
				CaretIndex = newIndex;
			}
		}
		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			if (!_isModifyingText)
			{
				var newText = TryFormatText(Text);
				if (newText != null)
				{
					var oldSelectionStart = this.SelectionStart;
					var selectionLength = this.SelectionLength;
					var oldText = Text;
					_isModifyingText = true;
					Text = newText;

					// A selection or caret that reached the old end is moved to the new end, and
					// then both are clamped to the new length.
					if (oldSelectionStart + selectionLength == oldText.Length)
					{
						selectionLength = newText.Length - oldSelectionStart;
					}

					if (oldSelectionStart == oldText.Length)
					{
						oldSelectionStart = newText.Length;
					}

					oldSelectionStart = Math.Min(oldSelectionStart, newText.Length);
					oldSelectionStart = Math.Max(oldSelectionStart, 0);

					selectionLength = Math.Min(selectionLength, (newText.Length - oldSelectionStart));
					selectionLength = Math.Max(selectionLength, 0);

					this.SelectionStart = oldSelectionStart;
					this.SelectionLength = selectionLength;
					_isModifyingText = false;
				}
			}
		}

		private string TryFormatText(string originalText)
		{
			var letterCount = 0;
			var newText = new StringBuilder(originalText.Length);
			foreach (var ch in originalText)
			{
				if (char.IsLetterOrDigit(ch))
				{
					// A dash goes before the sixth, eleventh and so on of the characters kept, so
					// "abcde12345x" becomes "abcde-12345-x"; dashes and other symbols in the input
					// are dropped.
					if (letterCount > 0 && (letterCount % 5) == 0)
					{
						newText.Append('-');
					}

					newText.Append(ch);
					letterCount++;
				}
			}

			var str = newText.ToString();
			if (str != originalText)
			{
				return str;
			}

			return null;
		}
	}
}
