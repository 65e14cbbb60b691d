// Stand-in for iiko's Front API SDK: the popups a plugin shows and the printer it is handed; iikoFront implements them.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <returns>the chosen index, or -1 when cancelled</returns>
        int ShowChooserPopup(string title, IEnumerable<string> items, int selectedIndex);
        /// <returns>the text entered, or null when cancelled</returns>
        string ShowKeyboard(string title, string initialText, bool multiline, int maxLength, bool capitalize, bool isPassword);
        bool ShowYesNoPopup(string title, string message);
        void ShowOkPopup(string title, string message);
        void ShowClosePopup(string title, string message);
        void ShowErrorPopup(string message);
        /// <returns>null when cancelled</returns>
        InputDialogResult ShowInputDialog(string title, InputDialogTypes types, int? initialNumber);
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class ViewManagerExtensions
    {
        /// <returns>the chosen item, or default when cancelled</returns>
        public static T ShowChooserPopup<T>(this IViewManager viewManager, string title, IEnumerable<T> items, Func<T, string> textSelector)
        {
            var list = items.ToList();
            int index = viewManager.ShowChooserPopup(title, list.Select(textSelector), -1);
            return index >= 0 && index < list.Count ? list[index] : default(T);
        }
    }
}

namespace Resto.Front.Api.Data.View
{
    public enum InputDialogTypes
    {
        Number,
    }

    public abstract class InputDialogResult
    {
    }

    public sealed class NumberInputDialogResult : InputDialogResult
    {
        public NumberInputDialogResult(int number)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
