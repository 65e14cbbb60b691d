// Stand-in for iikoFront's popups: each is printed, and the answer is read as a line; an empty line or the end of input cancels.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;

namespace Front
{
    public sealed class ConsoleViewManager : IViewManager
    {
        private readonly TextReader input;
        private readonly TextWriter output;

        public ConsoleViewManager(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        public int ShowChooserPopup(string title, IEnumerable<string> items, int selectedIndex)
        {
            var list = items.ToList();
            output.WriteLine($"== {title} ==");
            for (int i = 0; i < list.Count; i++)
                output.WriteLine($"{(i == selectedIndex ? "*" : " ")}{i + 1}. {list[i]}");
            string answer = Ask("number");
            return int.TryParse(answer, out int number) && number >= 1 && number <= list.Count ? number - 1 : -1;
        }

        public string ShowKeyboard(string title, string initialText, bool multiline, int maxLength, bool capitalize, bool isPassword)
        {
            output.WriteLine($"== {title} == (now: {(isPassword ? "***" : initialText)}, at most {maxLength} characters)");
            return Ask("text");
        }

        public bool ShowYesNoPopup(string title, string message)
        {
            output.WriteLine($"== {title} == {message}");
            return Ask("y/n") == "y";
        }

        /// <summary>
        /// This popup and ShowClosePopup only print and return at once, unlike iikoFront, where
        /// these popups stay open until the user presses their button.
        /// </summary>
        public void ShowOkPopup(string title, string message) => output.WriteLine($"== {title} ==\n{message}\n[OK]");

        public void ShowClosePopup(string title, string message) => output.WriteLine($"== {title} ==\n{message}\n[Close]");

        public void ShowErrorPopup(string message) => output.WriteLine($"[ERROR POPUP] {message}");

        public InputDialogResult ShowInputDialog(string title, InputDialogTypes types, int? initialNumber)
        {
            output.WriteLine($"== {title} == (now: {initialNumber})");
            return int.TryParse(Ask("number"), out int number) ? new NumberInputDialogResult(number) : null;
        }

        private string Ask(string what)
        {
            output.Write($"{what}> ");
            string answer = input.ReadLine();
            output.WriteLine();
            return string.IsNullOrEmpty(answer) ? null : answer;
        }
    }
}
